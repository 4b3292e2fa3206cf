/*
 * Displays one achievement entry, with black text and sprite 1 when it is completed and gray text
 * and sprite 0 when it is not.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleAchievementDisplayInList : MonoBehaviour
{
	public Text Text;
	public Image Image;

    public void Setup(string text, bool isCompleted)
    {
        Text.text = text;
        Text.color = isCompleted ? Color.black : Color.gray;
        MultipleSpritesController multipleSpritesController = Image.GetComponent<MultipleSpritesController>();
        multipleSpritesController.ForceCurrentSprite(isCompleted ? 1 : 0, 1f);
    }
}
