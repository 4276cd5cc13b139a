/*
 * Sets a wait item's label and, once its animation begins, fades in the collected Graphics over
 * half a second while widening a soft-edged alpha band in the collected Gradient components. The
 * band grows outward from the center until its inner edge reaches 0; then the gradients are
 * switched off and the per-frame work stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaitItem : BaseItem
{
    private bool isGradient;
    private List<Gradient> gradients = new List<Gradient>();
    private List<Graphic> graphics = new List<Graphic>();

    /// <summary>
    /// Walks the hierarchy depth-first from the given transform, adding each Gradient found
    /// together with that object's Graphic lookup.
    /// </summary>
    private void FindComponents(Transform transform)
    {
        var gradient = transform.GetComponent<Gradient>();
        var graphic = transform.GetComponent<Graphic>();
        if  (gradient != null && graphics != null)
        {
            gradients.Add(gradient);
            graphics.Add(graphic);
        }
        for (int i = 0; i < transform.childCount; i++ )
        {
            FindComponents(transform.GetChild(i));
        }
    }

    protected override void OnInitialize()
    {
        var text = transform.Find("Text").GetComponent<Text>();
        text.text = BlockItem.Text;
    }

    protected override void OnBeginAnimation()
    {
        isGradient = true;
        FindComponents(transform);
    }

    protected override void OnUpdate()
    {
        if (isGradient)
        {
            // Width of each faded edge of the band, in gradient time units.
            var gradientW = 0.1953125f;

            // Reaches 1 after 0.5 seconds, e.g. 0.25 seconds gives 0.5.
            float alpha = (float)(Span.TotalSeconds / 0.5);
            if (alpha > 1) alpha = 1;
            foreach (var g in graphics)
            {
                g.color = new Color(g.color.r, g.color.g, g.color.b, alpha);
            }

            var serp = Utils.Serp2(alpha) * 0.5f;
            var alphaKeys = new GradientAlphaKey[4] {
                new GradientAlphaKey(0, 0.5f - serp - gradientW), 
                new GradientAlphaKey(1, 0.5f - serp), 
                new GradientAlphaKey(1, 0.5f + serp), 
                new GradientAlphaKey(0, 0.5f + serp + gradientW)
            };
            // The inner edge is 0.5 minus serp, so this fires once Serp2 returns 1 or more.
            if (alphaKeys[1].time <= 0)
            {
                foreach (var g in gradients)
                {
                    g.isEnabled = false;
                }
                isGradient = false;
                return;
            }
            foreach (var g in gradients)
            {
                g.isEnabled = true;
                g.gradient.alphaKeys = alphaKeys;
            }
        }
    }
}
