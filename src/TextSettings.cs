/*
 * Sets the font of every active Text component found by FindObjectsOfType to globalFontStyle when
 * ApplyGlobalFont is called; ExecuteInEditMode also lets it run in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class TextSettings : MonoBehaviour
{

	public Font globalFontStyle;
	private Text[] textsInTheScene;

	public void ApplyGlobalFont() {
		textsInTheScene = FindObjectsOfType<Text>();

		for (int i = 0; i < textsInTheScene.Length; i++) {
			textsInTheScene [i].font = globalFontStyle;
		}
	}
	
}
