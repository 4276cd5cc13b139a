/*
 * Base component for list items: Create clones a block's template, and Initialize places it under
 * the shared content object at the origin and unit scale, then runs OnInitialize before
 * OnUpdateGui. Subclasses animate through OnBeginAnimation and OnUpdate, which Update drives every
 * frame, and time themselves with Span.
 */
using System;
using UnityEngine;

public class BaseItem : MonoBehaviour
{
    public RectTransform rectTransform { get; private set; }
    public BlockItem BlockItem { get; private set; }
    public DateTime StartTime { get; private set; }

    /// <summary>
    /// The template must carry a BaseItem component, since the clone's component is used without a
    /// null check.
    /// </summary>
    public static BaseItem Create(BlockItem blockItem, DateTime startTime)
    {
        var e = GameObject.Instantiate(blockItem.Template);
        var item = e.GetComponent<BaseItem>();
        item.Initialize(blockItem, startTime);
        return item;
    }

    public void Initialize(BlockItem blockItem, DateTime startTime)
    {
        this.BlockItem = blockItem;
        this.StartTime = startTime;

        this.rectTransform = GetComponent<RectTransform>();
        // Passing false keeps the clone's local values rather than its world position; both
        // position and scale are then reset explicitly.
        this.rectTransform.SetParent(Game.Instance.Content.transform, false);
        this.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        this.rectTransform.localScale = new Vector3(1, 1, 1);

        this.OnInitialize();

        this.OnUpdateGui();
    }

    /// <summary>
    /// Calls OnUpdate at once so the first animated state is applied before the next frame's
    /// Update.
    /// </summary>
    public void BeginAnimation()
    {
        this.OnBeginAnimation();
        this.OnUpdate();
    }

    public void UpdateGui()
    {
        this.OnUpdateGui();
    }

    public virtual bool IsWait
    {
        get
        {
            return false;
        }
    }

    public TimeSpan Span
    {
        get
        {
            return DateTime.UtcNow - this.StartTime;
        }
    }

    public float Y
    {
        get
        {
            return this.rectTransform.anchoredPosition3D.y;
        }
        set
        {
            this.rectTransform.anchoredPosition3D = new Vector3(this.rectTransform.anchoredPosition3D.x, value, this.rectTransform.anchoredPosition3D.z);
        }
    }

    public float Height
    {
        get
        {
            return this.rectTransform.sizeDelta.y;
        }
    }

    protected virtual void OnInitialize()
    {

    }

    protected virtual void OnBeginAnimation()
    {

    }

    protected virtual void OnUpdateGui()
    {

    }

    protected virtual void OnUpdate()
    {

    }

    void Update()
    {
        this.OnUpdate();
    }
}
