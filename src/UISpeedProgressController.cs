/*
 * Fills a leaf speedometer up to a given index by switching each leaf's opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpeedProgressController : MonoBehaviour
{
    public Image[] progressLeaves;
    public Image[] staticLeaves;

    public void UpdateSpeedometer(int id)
    {
        for (int i = 0; i < progressLeaves.Length; i++)
        {
            float red = progressLeaves[i].color.r;
            float green = progressLeaves[i].color.g;
            float blue = progressLeaves[i].color.b;
            int alpha;
            // Leaves up to and including id are opaque: id 2 shows leaves 0, 1 and 2, and a
            // negative id hides all.
            if (i > id)
            {
                alpha = 0;
            }
            else
            {
                alpha = 1;
            }

            progressLeaves[i].color = new Color(red, green, blue, alpha);
        }
    }
}
