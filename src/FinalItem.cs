/*
 * List item that, when its animation begins, collects each Gradient in its hierarchy together with
 * the Graphic on the same object. Each frame it then fades those graphics in and widens an opaque
 * band in the gradients' alpha keys out from the centre, switching the gradients off once the band
 * spans the whole range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinalItem : BaseItem
{
    bool isGradient;
    List<Gradient> gradients = new List<Gradient>();
    List<Graphic> graphics = new List<Graphic>();

    private void FindComponents(Transform transform)
    {
        Gradient gradient = transform.GetComponent<Gradient>();
        Graphic graphic = transform.GetComponent<Graphic>();
        if (gradient != null)
        {
            if (graphic != null)
            {
                this.gradients.Add(gradient);
                this.graphics.Add(graphic);
            }
        }
        for (int i = 0; i < transform.childCount; ++i)
        {
            FindComponents(transform.GetChild(i));
        }
    }

    protected override void OnBeginAnimation()
    {
        this.isGradient = true;

        this.FindComponents(this.transform);
    }

    protected override void OnUpdate()
    {
        if (this.isGradient)
        {
            float gradientW = 0.1953125f;
            // Alpha reaches 1 half a second after the start time.
            float alpha = Convert.ToSingle(this.Span.TotalSeconds / 0.5f);
            if (alpha > 1)
            {
                alpha = 1;
            }
            foreach (var graphic in this.graphics)
            {
                graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
            }

            float serp = Utils.Serp2(alpha) * 0.5f;

            // The keys form an opaque band from 0.5 - serp to 0.5 + serp with a fade of width
            // gradientW on each side; serp 0.25 gives times 0.0546875, 0.25, 0.75 and 0.9453125.
            GradientAlphaKey[] alphaKeys = new GradientAlphaKey[4] {
                new GradientAlphaKey(0, 0.5f - serp - gradientW),
                new GradientAlphaKey(1, 0.5f - serp),

                new GradientAlphaKey(1, 0.5f + serp),
                new GradientAlphaKey(0, 0.5f + serp + gradientW)
            };
            
            // Once serp reaches 0.5, the band's left edge hits 0, so the gradients are switched
            // off and clearing isGradient stops further processing.
            if (alphaKeys[1].time <= 0) // Completed
            {
                foreach (var gradient in this.gradients)
                {
                    gradient.isEnabled = false;
                }

                this.isGradient = false;
            }
            else
            {
                foreach (var gradient in this.gradients)
                {
                    gradient.isEnabled = true;
                    gradient.gradient.alphaKeys = alphaKeys;
                }
            }
        }
    }
}
