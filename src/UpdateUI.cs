/*
 * Keeps a gold counter and its label in step with plus and minus actions.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateUI : MonoBehaviour
{
    public int scoreAmount;
    public Text scoreText;

    public void UpdateView(GameAction action)
    {
        switch (action)
        {
            case GameAction.Plus:
                scoreAmount += 1;
                scoreText.text = "Gold: " + scoreAmount;
                break;
            case GameAction.Minus:
                // Minus takes two, but only when more than one is held, so 1 stays 1 and 2 drops
                // to 0. The label changes only when the count does.
                if (scoreAmount > 1)
                {
                    scoreAmount -= 2;
                    scoreText.text = "Gold: " + scoreAmount;
                }
                break;
            default:
                break;
        }
    }
}
