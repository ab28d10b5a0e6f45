/*
 * Caches sprites built from downloaded images, in two named categories that each have their own
 * controller. The permanent category has no size limit, and the temporary one holds up to 60
 * sprites. A lookup either returns a cached sprite at once and calls the success callback, or
 * queues the callbacks per id. Only the first waiting caller of an id starts a ServerConnection
 * image request, and its result is passed to every waiting caller. Limited caches evict and
 * destroy the least recently used sprite when full.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteCacheManager : MonoBehaviour 
{
	public static SpriteCacheManager Instance;

	public static string PERMANENT_CATEGORY = "p";
	public static string TEMPORARY_CATEGORY = "t";


	Dictionary<string, SpritesCacheController> spritesCacheControllerDictionary;

    /// <summary>
    /// Throws KeyNotFoundException for any category other than the two registered in Awake; returns
    /// null whenever the sprite has to be downloaded.
    /// </summary>
    public Sprite GetSpriteFromCache(string spriteId, string catecory, Action<Sprite,string> OnReceivedCallback, Action<string> OnFailedCallback)
	{
		return spritesCacheControllerDictionary[catecory].GetSpriteFromCache(spriteId, OnReceivedCallback, OnFailedCallback);
	}

	public void ClearCache(string category)
	{
		spritesCacheControllerDictionary[category].ClearCache();
	}

	public bool SpriteIsCached(string spriteId, string catecory)
	{
		return spritesCacheControllerDictionary[catecory].SpriteIsCached(spriteId);
	}
    
	public int GetCacheSize(string catecory)
	{
		return spritesCacheControllerDictionary[catecory].CacheSize;
	}

	public void SetCacheSize(string catecory, int newSize)
	{
		spritesCacheControllerDictionary[catecory].CacheSize = newSize;
	}

	void Awake()
	{
		Instance = this;
		spritesCacheControllerDictionary = new Dictionary<string, SpritesCacheController>();

		// -1 disables eviction, because CacheSprite only drops sprites when the size is above
		// zero.
		spritesCacheControllerDictionary.Add(PERMANENT_CATEGORY, new SpritesCacheController(-1));
		spritesCacheControllerDictionary.Add(TEMPORARY_CATEGORY, new SpritesCacheController(60));
    }

	public class SpritesCacheController
	{
		/// <summary>
		/// Maximum number of cached sprites; zero or less means unbounded.
		/// </summary>
		int SPRITES_CACHE_SIZE;

		Dictionary<string, Sprite> cachedSpritesById;
		/// <summary>
		/// Ids in use order, oldest at the front; eviction dequeues from here.
		/// </summary>
		Queue<string> lruSpriteIds;

        /// <summary>
        /// Callbacks waiting on an in-flight download, keyed by sprite id; a key exists only while
        /// that request is outstanding.
        /// </summary>
        Dictionary<string, List<RequestData>> RequestQueue;

        public SpritesCacheController(int cacheSize)
		{
			SPRITES_CACHE_SIZE = cacheSize;
			cachedSpritesById = new Dictionary<string, Sprite>();
			lruSpriteIds = new Queue<string>();
            RequestQueue = new Dictionary<string, List<RequestData>>();
        }

		public int CacheSize
		{
			get
			{
				return SPRITES_CACHE_SIZE;
			}
			set
			{
				SPRITES_CACHE_SIZE = value;
			}
		}

		public void ClearCache()
		{
			lruSpriteIds.Clear();
			cachedSpritesById.Clear();
            // Pending callbacks are dropped, and OnSuccess and OnFailure ignore ids with no queue
            // entry, so those callers are never notified.
            RequestQueue.Clear();
        }

		public Sprite GetSpriteFromCache(string spriteId, Action<Sprite, string> OnReceivedCallback, Action<string>OnFailedCallback)
		{
			if(SpriteIsCached(spriteId))
			{
				// Unbounded caches skip reordering, since their order is never used for eviction.
				if (SPRITES_CACHE_SIZE > 0)
					PromoteCachedSpriteToLastUsed(spriteId);

				Sprite resultSprite = cachedSpritesById[spriteId];
				// The callback fires synchronously before the same sprite is returned.
				OnReceivedCallback(resultSprite, spriteId);
				return resultSprite;
			}
			else
			{
				RequestData request = new RequestData();
				request.OnReceivedCallback = OnReceivedCallback;
                request.OnFailedCallback = OnFailedCallback;

                // A later caller for an id that is already downloading just joins the waiting
                // list, and no second request is made.
                if (RequestQueue.ContainsKey(spriteId))
				{
					RequestQueue[spriteId].Add(request);
				}
				else
				{
					List<RequestData> list = new List<RequestData>();
					list.Add(request);
					RequestQueue.Add(spriteId, list);
                    // The id is passed as the image address, and the address reported back is the
                    // key used to cache the sprite and find its waiters.
                    ServerConnection.Instance.RequestImage(spriteId, (Texture2D receivedTexture, string requestedUrl) =>
                    {
                        // Textures no larger than 8 pixels in both dimensions count as failed
                        // downloads; e.g. 8x8 fails, while 8x9 succeeds because its height exceeds
                        // 8.
                        if (receivedTexture == null || (receivedTexture != null && receivedTexture.width <= 8 && receivedTexture.height <= 8))
                        {
                            OnFailure(requestedUrl);
                        }
                        else
                        {
                            // The sprite covers the whole texture, with its pivot at the centre
                            // (0.5, 0.5).
                            Sprite s = Sprite.Create(receivedTexture, new Rect(0, 0, receivedTexture.width, receivedTexture.height), new Vector2(0.5f, 0.5f));
                            // Caching before notifying means a callback that asks for the same id
                            // again gets it synchronously from the cache.
                            CacheSprite(requestedUrl, s);
                            OnSuccess(requestedUrl, s);
                        }
                    },

                    (failedUrl) =>
                    {
                         OnFailure(failedUrl);
                    });
				}
			}
			return null;
		}

		public bool SpriteIsCached(string spriteId)
		{
			return cachedSpritesById.ContainsKey(spriteId);
		}

        private void OnSuccess(string requestedUrl, Sprite sprite)
        {
            if (RequestQueue.ContainsKey(requestedUrl))
            {
                List<RequestData> waitingList = RequestQueue[requestedUrl];
                int count = waitingList.Count;
                for (int i = 0;i < count  ;i++ )
                {
                    waitingList[i].OnReceivedCallback(sprite, requestedUrl);
                }
                // Removed only after all callbacks have run, so a new request for this id can
                // start later.
                RequestQueue.Remove(requestedUrl);
            }
        }
        private void OnFailure(string requestedUrl)
        {
            if (RequestQueue.ContainsKey(requestedUrl))
            {
                List<RequestData> waitingList = RequestQueue[requestedUrl];
                int count = waitingList.Count;
                for (int i = 0; i < count; i++)
                {
                    waitingList[i].OnFailedCallback(requestedUrl);
                }
                RequestQueue.Remove(requestedUrl);
            }
        }

        private void CacheSprite(string spriteId, Sprite sprite)
		{
			// Ids that are already cached are left in place, so the queue never holds a duplicate.
			if (SpriteIsCached(spriteId))
				return;

			//we need to remove one sprite
			if (cachedSpritesById.Count >= SPRITES_CACHE_SIZE && SPRITES_CACHE_SIZE > 0)
			{
				// The front id is the least recently used; e.g. with size 60 and 60 cached, adding
				// one drops the oldest, leaving 60. Only one sprite is dropped per insertion, so
				// lowering CacheSize below the current count does not shrink the cache.
				string spriteIdToDrop = lruSpriteIds.Dequeue();
				Sprite spriteToDrop = null;

				if (cachedSpritesById.ContainsKey(spriteIdToDrop))
				{
					spriteToDrop = cachedSpritesById[spriteIdToDrop];
					cachedSpritesById.Remove(spriteIdToDrop);
				}
				if (spriteToDrop != null)
				{
					// Passing true lets Unity destroy asset objects; anyone still holding this
					// sprite is left with a destroyed object.
					UnityEngine.Object.DestroyImmediate(spriteToDrop, true);
					spriteToDrop = null;
				}
			}
			// add the new sprite
			cachedSpritesById.Add(spriteId, sprite);
			lruSpriteIds.Enqueue(spriteId);
		}

		private void PromoteCachedSpriteToLastUsed(string spriteId)
		{
			// Moves the id to the back by copying the queue to an array, shifting later ids
			// forward and rebuilding the queue; e.g. [a,b,c] with a promoted becomes [b,c,a]. The
			// condition j > 0 requires at least two entries.
			string[] spriteIds = lruSpriteIds.ToArray();
			int i = Array.IndexOf(spriteIds, spriteId);
			int j = spriteIds.Length - 1;
			
			if (i >= 0 && j > 0)
			{
				for (; i < j; i++)
				{
					spriteIds[i] = spriteIds[i + 1];
				}
				spriteIds[i] = spriteId;
			}
			
			// Rebuilt on every call, even when the id is absent or already last.
			lruSpriteIds = new Queue<string>(spriteIds);
		}
	}

    // A private temp type for Request handling.
    struct RequestData
    {
        public Action<Sprite, string> OnReceivedCallback;
        public Action<string> OnFailedCallback;
    }

}
