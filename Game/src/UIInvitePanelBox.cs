/*
 * Sets up an invite panel each time it is enabled. It greys out or colours the Whatsapp button
 * depending on whether WhatsappUtils reports the app as installed. It also splits a localized
 * description around a '$' marker so the configured referral coin reward can be inserted between
 * the two parts. Both button handlers play a click sound first. When the app is not installed, the
 * Whatsapp handler shows an install hint instead of opening it, and it reports an analytics event
 * only after opening the app.
 */
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Core;

public class UIInvitePanelBox : MonoBehaviour
    {
        public GameObject TitleObject;

        public GameObject ButtonContainerObject;

        public Image WhatsappBackground;

        public Image WhatsappIcon;

        public Text WhatsappText;
        
        public ShowInfoBalloon WhatsappBalloon;

        public GameObject DescriptionObject;
        
        public Text DescriptionFirstText;
        
        public Text DescriptionValueText;
        
        public GameObject DescriptionIconContainer;
			
		public Text DescriptionSecondText;

        public Color whatsappEnabledColor;
        
        public Color whatsappDisabledColor;

        /// <summary>
        /// Per-instance copy of the Whatsapp background material, so writing the effect value
        /// changes only this Image and not other Images that share the original material.
        /// </summary>
        private Material whatsappButtonMaterial;

        /// <summary>
        /// Runs on every enable, so the installed state and the locale text are read again each
        /// time the panel is shown.
        /// </summary>
        private void OnEnable()
        {
            SetupButtons();
            SetupDescriptionText();
        }

        private void SetupButtons()
        {
            // The copy is made only once; later enables reuse it, so toggling the panel does not
            // allocate a new material each time.
            if(whatsappButtonMaterial == null)
            {
                whatsappButtonMaterial = Instantiate(WhatsappBackground.material);
                WhatsappBackground.material = whatsappButtonMaterial;
            }
            
            if(WhatsappUtils.IsAppInstalled)
            {
                // Writes 0 to the material's _EffectAmount when the app is installed and 1
                // otherwise; the icon and text switch between white and a 0.75 grey.
                SetGreyscaleLevel(whatsappButtonMaterial, 0.0f);
                WhatsappIcon.color = Color.white;
                WhatsappText.color = Color.white;
                WhatsappBackground.color = whatsappEnabledColor;
            }
            else
            {
                SetGreyscaleLevel(whatsappButtonMaterial, 1.0f);
                WhatsappIcon.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
                WhatsappText.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
                WhatsappBackground.color = whatsappDisabledColor;
            }
        }

        private void SetGreyscaleLevel(Material material, float level)
        {
            material.SetFloat("_EffectAmount", level);
        }

        private void SetupDescriptionText()
        {
            string localeDescriptionText = LocalizationManager.Instance.GetLocaleString("friends_invite_reward_facebook");
            
            // A missing or empty locale string hides the whole description block and returns
            // before the reward is read.
            if(string.IsNullOrEmpty(localeDescriptionText))
            {
                DescriptionObject.SetActive(false);
                return;
            }
            else if(!DescriptionObject.activeSelf)
            {
                DescriptionObject.SetActive(true);
            }

            // The reward is read and turned into text before the split, but it is only displayed
            // when the locale string contains a '$'.
            string rewardValue = ConfigurationManager.Instance.GetGeneralParameter("facebookReferralRewardCoins", 0).ToString();
            // Example: 'Get $ coins' splits into 'Get ' and ' coins', and the reward value is
            // shown between them; a string with no '$' yields a single part.
            string[] textSplit = localeDescriptionText.Split('$');

            // With no marker, only the first text stays visible, and the value, coin icon and
            // second text are hidden.
            if(textSplit.Length == 1)
            {
                DescriptionFirstText.text = textSplit[0];
                DescriptionValueText.gameObject.SetActive(false);
                DescriptionIconContainer.gameObject.SetActive(false);
                DescriptionSecondText.gameObject.SetActive(false);
            }
            else if(textSplit.Length >= 2)
            {
                // With two or more parts, only the first two are used; anything after a second '$'
                // is not shown.
                DescriptionFirstText.text = textSplit[0];
                
                if(!DescriptionValueText.gameObject.activeSelf)
                {
                    DescriptionValueText.gameObject.SetActive(true);
                }
                DescriptionValueText.text = rewardValue;
                
                if(!DescriptionIconContainer.gameObject.activeSelf)
                {
                    DescriptionIconContainer.gameObject.SetActive(true);
                }
                
                if(!DescriptionSecondText.gameObject.activeSelf)
                {
                    DescriptionSecondText.gameObject.SetActive(true);
                }
                DescriptionSecondText.text = textSplit[1];
            }
        }

        public void Signal_OnFacebookClick()
        {
            GameAudioManager.Instance.PlaySound("click", false);
            // Invites through the native selector, passing null as the argument.
            PlayWithFriendsManager.Instance.InviteFriendsByNativeSelector(null);
        }

        public void Signal_OnWhatsappClick()
        {
            GameAudioManager.Instance.PlaySound("click", false);
            // When the app is missing, the install hint goes to the balloon if one is assigned, or
            // else to a toast with white text on half-transparent black; nothing is opened or
            // reported in that case.
            if(!WhatsappUtils.IsAppInstalled)
            {
                if(WhatsappBalloon != null)
                {
                    WhatsappBalloon.Toggle("friends_invite_whatsapp_install");
                }
                else
                {
                    UIRoot.Instance.ShowToast("friends_invite_whatsapp_install", Color.white, new Color(0,0,0,0.5f));
                }
                return;
            }

            // The shared text is the localized whatsapp_text followed by a space and the invite
            // address.
            WhatsappUtils.OpenApp(LocalizationManager.Instance.GetLocaleString("whatsapp_text") + " https://invite.example/friends");
            
            // The analytics event is skipped when no analytics instance exists.
            if(SoccerAnalyticsEvents.Instance != null)
            {
                SoccerAnalyticsEvents.Instance.OnWhatsappInviteSent();
            }
        }
    }
