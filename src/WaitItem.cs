using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaitItem : BaseItem
{
    private bool isGradient;
    private List<Gradient> gradients = new List<Gradient>();
    private List<Graphic> graphics = new List<Graphic>();

    private void FindComponents(Transform transform)
    {
        var g = transform.GetComponent<Gradient>();
        var f = transform.GetComponent<Graphic>();
        if  (g != null && graphics != null)
        {
            gradients.Add(g);
            graphics.Add(f);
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
            var gradientW = 0.1953125f;

            float s = (float)(Span.TotalSeconds / 0.5);
            if (s > 1) s = 1;
            foreach (var g in graphics)
            {
                g.color = new Color(g.color.r, g.color.g, g.color.b, s);
            }

            var f2 = Utils.Serp2(s) * 0.5f;
            var ks = new GradientAlphaKey[4] {
                new GradientAlphaKey(0, 0.5f - f2 - gradientW), 
                new GradientAlphaKey(1, 0.5f - f2), 
                new GradientAlphaKey(1, 0.5f + f2), 
                new GradientAlphaKey(0, 0.5f + f2 + gradientW)
            };
            if (ks[1].time <= 0)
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
                g.gradient.alphaKeys = ks;
            }
        }
    }
}
