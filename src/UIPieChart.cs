/*
 * Draws a pie chart from child Images with a radial fill. Each AddPart call creates one slice,
 * given as a fraction of the circle, and ResetChart destroys all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPieChart : MonoBehaviour
{
    public Sprite sprite;
    public void ResetChart()
    {
        foreach (var part in parts)
        {
            Destroy(part.Value.gameObject);
        }
        parts.Clear();
    }

    public void AddPart(float part, Color color)
    {
        float usedDegrees = 0;
        for (int i = 0; i < parts.Count; i++)
        {
            usedDegrees += parts[i].Key;
        }
        float partDegrees = 360 * part;

        GameObject newpart = new GameObject(color.ToString());
        newpart.transform.SetParent(transform);
        newpart.transform.localPosition = Vector3.zero;
        newpart.transform.localScale = Vector3.one;
        // Each slice is turned by the degrees already used, so it starts where the previous slice
        // ended. Example: after a 0.25 part, a 0.5 part is rotated by -90 degrees and fills 180
        // degrees.
        newpart.transform.localEulerAngles = new Vector3(0, 0, -usedDegrees);
        var image = newpart.AddComponent<Image>();
        image.sprite = sprite;
        image.color = color;
        image.type = Image.Type.Filled;
        image.fillMethod = Image.FillMethod.Radial360;
        // Origin 2 of a Radial360 fill is the top, so the first slice starts at twelve o'clock.
        image.fillOrigin = 2;
        image.fillAmount = part;
        newpart.GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height);
        parts.Add(new KeyValuePair<float, Image>(partDegrees, image));
    }

    List<KeyValuePair<float, Image>> parts = new List<KeyValuePair<float, Image>>();

}
