/*
 * Spawns pooled images at random points in this rect, up to maxNum at once. Each image gets a
 * random lifetime and spin, and its color fades from initial to mid to final. It goes back to the
 * pool once its lifetime has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImagesDispatcher : MonoBehaviour
{
    public Image imagePrefab;
    public int maxNum;
    public int updateEveryFrames = 1;
    public float emissionFrequency;
    public float lifeSpanBase;
    public float lifeSpanVarianceFactor;
    public float rotationSpeedBase;
    public float rotationSpeedVarianceFactor;
    public bool reflectRotation;
	public Color initialColor;
	public Color midColor;
	public Color FinalColor;

	private RectTransform myTransform;
    private QueuePool<Image> imagesPool;
    private List<ImageData> visibleImages;
    private float nextSpawnAt;
    private float cumulativeSpawnRandomError;
    private int updateDelay;

    void Awake()
    {
        myTransform = transform as RectTransform;
        imagesPool = new QueuePool<Image>(imagePrefab, transform, maxNum);
        visibleImages = new List<ImageData>();
        nextSpawnAt = Time.time;
        updateDelay = 1;
    }

    void Update()
    {
        // Counts down so the body runs once every updateEveryFrames frames; for example, 3 means
        // one frame in three, and 1 means every frame.
        if(--updateDelay > 0)
        {
            return;
        }
        // At most one spawn per processed frame; emissionFrequency is the gap in seconds between
        // spawns.
        if(nextSpawnAt <= Time.time && visibleImages.Count < maxNum)
        {
            Image nextImage = imagesPool.GetItemFromPool();
            // The point is made relative to the pivot: with a width of 100 and a pivot x of 0.5, x
            // falls between -50 and 50.
            nextImage.rectTransform.anchoredPosition = new Vector2(Random.value * myTransform.rect.width, Random.value * myTransform.rect.height) - new Vector2(myTransform.pivot.x * myTransform.rect.width, myTransform.pivot.y * myTransform.rect.height);
            nextImage.rectTransform.localScale = Vector3.one;
            nextImage.rectTransform.eulerAngles = new Vector3(0,0,Random.value * 360);
			nextImage.color = initialColor;
            // Lifetime is lifeSpanBase ± lifeSpanVarianceFactor. With reflectRotation, the base
            // spin's sign is chosen at random before the variance is added.
            ImageData nextData = new ImageData()
            {
                image = nextImage,
                startTime = Time.time,
                lifeTime = lifeSpanBase + Random.Range(-1f,1f) * lifeSpanVarianceFactor,
                rotationSpeed = (reflectRotation ? Mathf.Sign(Random.Range(-1f,1f)) : 1) * rotationSpeedBase + Random.Range(-1f, 1f) * rotationSpeedVarianceFactor,
            };
            visibleImages.Add(nextData);
            nextSpawnAt = Time.time + emissionFrequency;
        }

        // Iterates backwards so that RemoveAt does not skip the next element.
        for(int i = visibleImages.Count - 1; i >= 0; --i)
        {
            float elapsedTime = Time.time - visibleImages[i].startTime;
            if(elapsedTime >= visibleImages[i].lifeTime)
            {
                imagesPool.ReleaseItem(visibleImages[i].image);
                visibleImages.RemoveAt(i);
            } else
            {
                visibleImages[i].image.rectTransform.Rotate(Vector3.forward, visibleImages[i].rotationSpeed * Time.deltaTime);
				// Each half of the lifetime blends its own pair of colors. For example, with a
				// lifetime of 4 and 3 s elapsed, the image is halfway from midColor to FinalColor,
				// because (3 - 2) / 2 = 0.5.
				if (elapsedTime > visibleImages[i].lifeTime / 2) {
					visibleImages[i].image.color = Color.Lerp(midColor, FinalColor, (elapsedTime - visibleImages[i].lifeTime / 2) / (visibleImages[i].lifeTime / 2));
				} else {
					visibleImages[i].image.color = Color.Lerp(initialColor, midColor, elapsedTime / (visibleImages[i].lifeTime / 2));
				}
            }
        }
        updateDelay = updateEveryFrames;
    }

    private class ImageData
    {
        public Image image;
        public float startTime;
        public float lifeTime;
        public float rotationSpeed;
    }
}
