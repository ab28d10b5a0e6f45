/*
 * Serves sprites and textures by string id from two inspector-filled lists, using a front-to-back
 * linear search in which the first entry with an equal, non-null id wins. A lookup reports its
 * result in one of three ways: through an IListener, through a callback with a found flag, or as a
 * direct return value. Lookups finish synchronously, before the method returns. UnloadIfPresent is
 * the only method that changes a list, and it only removes sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// A Manager for the Dynamic Image Cacher System
/// </summary>
/// <seealso cref="Manager{DynamicImageCacher}" />
public class DynamicImageCacher : Manager<DynamicImageCacher> {
	#region SpriteIdentifier
	/// <summary>
	/// Identifer for sprites sapmed with a string
	/// </summary>
	[System.Serializable]
	public class SpriteIdentifier {
		/// <summary>
		/// Compared with string.Equals, so matching is exact and case-sensitive; entries with a
		/// null id are skipped by every lookup.
		/// </summary>
		public string id;
		public Sprite sprite;

		public SpriteIdentifier(string id, Sprite sprite) {
			this.id = id;
			this.sprite = sprite;
		}
	}
	#endregion

	#region TextureIdentifier
	/// <summary>
	/// Identifer for textures sapmed with a string
	/// </summary>
	[System.Serializable]
	public class TextureIdentifier {
		public string id;
		public Texture texture;

		public TextureIdentifier(string id, Texture texture) {
			this.id = id;
			this.texture = texture;
		}
	}
	#endregion

	#region Data
	/// <summary>
	/// Duplicate ids are allowed, but only the earliest matching entry is ever found.
	/// </summary>
	[SerializeField]
	public List<SpriteIdentifier> allSprites;
	[SerializeField]
	public List<TextureIdentifier> allTextures;
	#endregion

	#region Life Cycle
	void Start() {
	}
	void Update() {
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Exactly one listener method is called per call: OnSpriteLoaded with the whole identifier on
	/// the first match, otherwise OnSpriteLoadingFailed with the requested id. A null id never
	/// matches, so it reports failure.
	/// </summary>
	public void LoadSpriteWithID(IListener listener, string id) {

		// Check inlist comparing ids
		foreach (SpriteIdentifier ident in allSprites) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				listener.OnSpriteLoaded(ident);
				return;
			}
		}
		listener.OnSpriteLoadingFailed(id);
		return;
	}

	/// <summary>
	/// The bool, not the sprite, tells whether the id was found, because a found entry may still
	/// hold a null sprite.
	/// </summary>
	public void LoadSpriteWithID(string id, System.Action<bool, Sprite> callback) {

		// Check inlist comparing ids
		foreach (SpriteIdentifier ident in allSprites) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				callback(true, ident.sprite);
				return;
			}
		}
		callback(false, null);
		return;
	}
	/// <summary>
	/// Texture counterpart of the listener lookup, searching allTextures.
	/// </summary>
	public void LoadTextureWithID(IListener listener, string id) {

		// Check inlist comparing ids
		foreach (TextureIdentifier ident in allTextures) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				listener.OnTextureLoaded(ident);
				return;
			}
		}
		listener.OnTextureLoadingFailed(id);
		return;
	}

	public void LoadTextureWithID(string id, System.Action<bool, Texture> callback) {

		// Check inlist comparing ids
		foreach (TextureIdentifier ident in allTextures) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				callback(true, ident.texture);
				return;
			}
		}
		callback(false, null);
		return;
	}
	public void StopAllRequests(IListener listener) {

	}

	public void StopRequest(IListener listener, string id) {

	}

	/// <summary>
	/// Returns null both for an unknown id and for a matching entry whose sprite is null.
	/// </summary>
	public Sprite GetLoadedSprite(string id) {
		//Check inlist comparing ids
		foreach (SpriteIdentifier ident in allSprites) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				return ident.sprite;
			}
		}
		return null;
	}

	public Texture GetLoadedTexture(string id) {
		//Check inlist comparing ids
		foreach (TextureIdentifier ident in allTextures) {
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				return ident.texture;
			}
		}
		return null;
	}

	/// <summary>
	/// Removes only the first matching sprite entry; breaking right after RemoveAt also avoids
	/// stepping past the shifted element.
	/// </summary>
	public void UnloadIfPresent(string id) {
		for(int i = 0; i < allSprites.Count; i++) {
			SpriteIdentifier ident = allSprites[i];
			if (ident != null && ident.id != null && ident.id.Equals(id)) {
				allSprites.RemoveAt(i);
				break;
			}
		}
	}

	#endregion
	#region Interface
	/// <summary>
	/// Receives exactly one of these calls for each listener-based load request.
	/// </summary>
	public interface IListener {
		void OnSpriteLoaded(SpriteIdentifier spriteIdentifier);
		void OnSpriteLoadingFailed(string id);
		void OnTextureLoaded(TextureIdentifier textureIdentifier);
		void OnTextureLoadingFailed(string id);
	}
	#endregion
}
