// Stand-in for the company-information service (Mit_McServices.CompanyInfo): opens the privacy policy page.
using UnityEngine;

namespace Mit_McServices.CompanyInfo
{
    public class CompanyInfoManager : MonoBehaviour
    {
        public const string PrivacyPolicyUrl = "https://www.example.com/privacy";

        static CompanyInfoManager instance;

        public static CompanyInfoManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("CompanyInfoManager").AddComponent<CompanyInfoManager>();
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
        }

        public void DisplayPrivacyPolicy()
        {
            Application.OpenURL(PrivacyPolicyUrl);
        }
    }
}
