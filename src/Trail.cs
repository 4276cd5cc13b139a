/*
 * Drives six child images whose colors cycle through six gradients, fading the whole trail in
 * while active and out while inactive. Every Trail reads the same static tick counter, so all of
 * them cycle in step, and IsRemove reports when a deactivated trail has fully faded.
 */
using UnityEngine;
using UnityEngine.UI;

public class Trail : MonoBehaviour
{
    private Image trail1, trail2, trail3, trail4, trail5, trail6;
    [HideInInspector]
    public RectTransform rectTransform;

    private float trailOpacity;
    public static float trailTicks;
    public float trailLength = 1f;

    [HideInInspector]
    public int TrailIndex = -1;
    [HideInInspector]
    public bool IsActive = true;

    public UnityEngine.Gradient gradient1, gradient2, gradient3, gradient4, gradient5, gradient6;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        // Needs children named trail1 to trail6 carrying Images; otherwise Find returns null and
        // Awake throws.
        trail1 = transform.Find("trail1").GetComponent<Image>();
        trail2 = transform.Find("trail2").GetComponent<Image>();
        trail3 = transform.Find("trail3").GetComponent<Image>();
        trail4 = transform.Find("trail4").GetComponent<Image>();
        trail5 = transform.Find("trail5").GetComponent<Image>();
        trail6 = transform.Find("trail6").GetComponent<Image>();

        var ce = new Color(1f, 1f, 1f, 0f);
        trail6.color = ce;
        trail5.color = ce;
        trail4.color = ce;
        trail3.color = ce;
        trail2.color = ce;
        trail1.color = ce;
    }

    void Update()
    {
        if (IsActive)
        {
            // Changes at 2 per second, so a full fade in or out takes half a second.
            trailOpacity = Mathf.Min(1f, trailOpacity + Time.deltaTime * 2f);
        }
        else
        {
            trailOpacity = Mathf.Max(0f, trailOpacity - Time.deltaTime * 2f);
        }

        // Phase within the cycle, e.g. ticks 2.5 with length 1 gives 0.5.
        var f = (trailTicks % trailLength) / trailLength; // 0~1
        // Multiplying by white keeps the gradient's RGB and scales its alpha by trailOpacity.
        var c = new Color(1f, 1f, 1f, trailOpacity);
        trail1.color = gradient1.Evaluate(f) * c;
        trail2.color = gradient2.Evaluate(f) * c;
        trail3.color = gradient3.Evaluate(f) * c;
        trail4.color = gradient4.Evaluate(f) * c;
        trail5.color = gradient5.Evaluate(f) * c;
        trail6.color = gradient6.Evaluate(f) * c;
    }


    public bool IsRemove
    {
        get
        {
            return !IsActive && trailOpacity <= 0f;
        }
    }
}
