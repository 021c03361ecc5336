/*
 * Copies the sprites and textures the page manager has preloaded into static maps under the same
 * keys, so other code in the scene can read them while the manager lives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 页面管理基类：预加载的资源留给整个场景使用
/// </summary>
public abstract class BasePageManager : BaseView
{
	[Serializable]
	public class Asset
	{
		public string path;
		public AssetType type;
		public AssetPath folder;
		public bool readable;
		public WrapMode warpMode;
		public Vector2 pivot;
		public SpriteMeshType meshType;
	}

	public enum AssetType { Sprite, Texture2D, Sprites }

	public enum AssetPath { StreamingAssets, Resources }

	public enum WrapMode { Clamp, Repeat }

	public static new Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite> ();

	public static new Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D> ();

	protected override void PreLoadComplete ()
	{
		// The inherited maps are copied before base.PreLoadComplete runs; a key already in a
		// static map is overwritten.
		foreach (var item in base.loadedSprite) {
			loadedSprite [item.Key] = item.Value;
		}
		foreach (var item in base.loadedTexture2D) {
			loadedTexture2D [item.Key] = item.Value;
		}
		base.PreLoadComplete ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// The maps are static, so destroying any page manager empties them for the whole scene.
		loadedSprite.Clear ();
		loadedTexture2D.Clear ();
	}
}
