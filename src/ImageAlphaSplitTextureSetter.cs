/*
 * Feeds a sprite's separate alpha texture into the Image's material so a split-alpha shader can
 * combine them. Awake gives the Image its own copy of the material, which OnDestroy frees. The UI
 * calls GetModifiedMaterial while building the material, and that call sets _AlphaSplitEnabled and
 * _AlphaTex from the current sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAlphaSplitTextureSetter : MonoBehaviour, IMaterialModifier {

	Image image;

	Sprite lastUsedSprite;

	Material materialCopy;

	void Awake() {
		image = GetComponent<Image>();

		if(image != null) {
			// Copying keeps these property changes off the shared material that other Images use.
			image.material = materialCopy = new Material(image.material);
		}
		else {
			Debug.Log(" -> Object has no image comp ");
		}
	}

	void OnDestroy() {
		Destroy(materialCopy);
	}

	void SetAlphaTexture (Material baseMaterial) {
		var alphaTexture = TryFindAlphaSplitTexture();

		if (alphaTexture != null) {
			baseMaterial.SetFloat ("_AlphaSplitEnabled", 1);
			baseMaterial.SetTexture ("_AlphaTex", alphaTexture);
		}
		else {
			baseMaterial.SetFloat ("_AlphaSplitEnabled", 0);
			baseMaterial.SetTexture ("_AlphaTex", null);
		}
	}

	Texture2D TryFindAlphaSplitTexture() {
		
		if(image == null) {
			return null;
		}

		// Records the sprite read for this pass; a null sprite has no alpha texture.
		lastUsedSprite = image.sprite;
		if(lastUsedSprite == null) {
			return null;
		}

		return image.sprite.associatedAlphaSplitTexture;
	}

	public Material GetModifiedMaterial (Material baseMaterial) {
		SetAlphaTexture (baseMaterial);
		return baseMaterial;
	}

}
