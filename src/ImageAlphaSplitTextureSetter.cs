using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAlphaSplitTextureSetter : MonoBehaviour, IMaterialModifier {

	Image image;

	Sprite lastUsedSprite;

	void Awake() {
		image = GetComponent<Image>();

		if(image != null) {
			// The shared material is copied so the alpha-split settings written later affect only
			// this image.
			image.material = new Material(image.material);
		}
		else {
			Debug.Log(" -> Object has no image comp ");
		}
	}

	void SetAlphaTexture (Material baseMaterial) {
		var alphaTexture = TryFindAlphaSplitTexture();

		if (alphaTexture != null) {
			baseMaterial.SetFloat ("_AlphaSplitEnabled", 1);
			baseMaterial.SetTexture ("_AlphaTex", alphaTexture);
		}
	}

	Texture2D TryFindAlphaSplitTexture() {
		
		if(image == null) {
			return null;
		}

		// Records the sprite read for this pass; a null sprite leaves the material unchanged.
		lastUsedSprite = image.sprite;
		if(lastUsedSprite == null) {
			return null;
		}

		return image.sprite.associatedAlphaSplitTexture;
	}

	/// <summary>
	/// UI calls this when rebuilding the material; baseMaterial is changed in place and returned.
	/// </summary>
	public Material GetModifiedMaterial (Material baseMaterial) {
		SetAlphaTexture (baseMaterial);
		return baseMaterial;
	}

}
