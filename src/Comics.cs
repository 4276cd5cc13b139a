/*
 * Plays an intro comic as a state machine: comicsMode holds the current step, and Update calls it
 * each frame between zooming the panel and refitting it vertically. The steps are fade-in, a
 * seven-second hold, fade to black with a panel swap, then fade back and hold again, until after
 * the last panel the whole group fades out. Each panel is a clone of a ComicsItem child, shown
 * with the caption at the same index.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Comics : MonoBehaviour
{
    public Text TextItem;
    public Image BlackItem;
    public RectTransform BackItem;

    public GameObject ComicsItem;
    public RectTransform ContentItem;
    public RectTransform ContentTransform;
    /// <summary>
    /// Must be assigned by other code before Start, since UpdateGui reads its size there and Update
    /// compares against it every frame.
    /// </summary>
    internal RectTransform CanvasTransform;

    Image[] images;
    string[] texts;
    int currentImageIndex = -1;
    CanvasGroup canvasGroup;
    Image image;
    RectTransform imageTransform;
    /// <summary>
    /// Anchored Y of the current clone as it came from its template; the vertical fit in Update
    /// starts from this value, not from the moved position.
    /// </summary>
    float imageY;
    float width;
    float height;

    void Start()
    {
        // Caption i belongs to child i of ComicsItem, so ComicsItem must have no more children
        // than there are captions.
        this.texts = new string[]{
            "This story happened many centuries ago.\r\nThe Spanish merchant ship \"Leona\" got cought in a severe storm on it's way home .", 
            "The storm started out so suddenly that the sailors didn't even have time to take down the sails.",
            "The captain tried his best to save the ship and the crew, but there wasn't much he could do.  Till the very end he didn't give up and was a perfect examle of a fighting spirit to  the sailors.",
            "Although he knew that hardly anyone from the team will see  home again..."
        };

        this.images = new Image[this.ComicsItem.transform.childCount];
        for (int i = 0; i < this.ComicsItem.transform.childCount; ++i)
        {
            this.images[i] = this.ComicsItem.transform.GetChild(i).GetComponent<Image>();
        }
        this.canvasGroup = GetComponent<CanvasGroup>();
        this.canvasGroup.alpha = 0;

        this.UpdateGui();

        this.SetComicsImage(0);
        
        this.comicsMode = this.ShowComics;
    }

    void SetComicsImage(int index)
    {
        // The previous panel's clone is destroyed first; the templates under ComicsItem stay
        // untouched, so each panel restarts from its template's scale and position.
        if (this.image != null)
        {
            GameObject.Destroy(this.image.gameObject);
        }

        this.currentImageIndex = index;

        this.TextItem.text = this.texts[index];
        this.image = GameObject.Instantiate(this.images[index]);
        this.imageTransform = this.image.GetComponent<RectTransform>();
        this.image.transform.SetParent(this.ContentItem.transform, false);
        this.imageY = this.imageTransform.anchoredPosition3D.y;
    }

    void UpdateGui()
    {
        this.width = this.CanvasTransform.rect.width;
        this.height = this.CanvasTransform.rect.height;

        // In portrait the content is rotated 90 degrees with width and height swapped, so the
        // comic always lays out landscape.
        if (this.width < this.height)
        {
            this.ContentTransform.sizeDelta = new Vector2(this.height, this.width);
            this.ContentTransform.localEulerAngles = new Vector3(0, 0, 90);
        }
        else
        {
            this.ContentTransform.sizeDelta = new Vector2(this.width, this.height);
            this.ContentTransform.localEulerAngles = new Vector3(0, 0, 0);
        }

        // Every caption is measured in turn so the caption box fits the tallest one and does not
        // jump between panels; the backing is 50 units taller, and the shown text is restored
        // afterwards.
        string oldText = this.TextItem.text;
        {
            float maxHeight = 0;
            for (int i = 0; i < this.texts.Length; ++i)
            {
                this.TextItem.text = this.texts[i];
                maxHeight = Mathf.Max(maxHeight, this.TextItem.preferredHeight);
            }
            RectTransform rectTransform1 = this.TextItem.GetComponent<RectTransform>();
            rectTransform1.sizeDelta = new Vector2(rectTransform1.sizeDelta.x, maxHeight);
            RectTransform rectTransform2 = this.BackItem.GetComponent<RectTransform>();
            rectTransform2.sizeDelta = new Vector2(rectTransform2.sizeDelta.x, maxHeight + 50);
            this.TextItem.text = oldText;
        }
    }

    void Update()
    {
        if (this.width != this.CanvasTransform.rect.width || this.height != this.CanvasTransform.rect.height)
        {
            this.UpdateGui();
        }

        if (this.imageTransform != null)
        {
            // The zoom grows by 0.015 percent per frame rather than per second, so at 60 frames
            // per second the scale rises by about 0.9 percent each second.
            this.imageTransform.localScale = new Vector3(
                this.imageTransform.localScale.x * 1.00015f,
                this.imageTransform.localScale.y * 1.00015f,
                this.imageTransform.localScale.z * 1.00015f);
        }

        if (this.comicsMode != null)
        {
            this.comicsMode();
        }

        if (this.imageTransform != null)
        {
            float newY = this.imageY;
            if (this.imageY - this.imageTransform.rect.height * 0.5f > -this.ContentTransform.rect.height * 0.5f)
            {
                newY = -this.ContentTransform.rect.height * 0.5f + this.imageTransform.rect.height * 0.5f;
            }
            else if (this.imageY + this.imageTransform.rect.height * 0.5f < this.ContentTransform.rect.height * 0.5f)
            {
                newY = this.ContentTransform.rect.height * 0.5f - this.imageTransform.rect.height * 0.5f;
            }
            // Heights here ignore localScale. If the unscaled panel at its template Y leaves a gap
            // at either edge, it is centred and scaled to at least the content height; for content
            // 720 and a panel 600 high at Y 0, the bottom edge at -300 sits above -360, so Y
            // becomes 0 and the scale becomes at least 1.2.
            if (this.imageY - this.imageTransform.rect.height * 0.5f > -this.ContentTransform.rect.height * 0.5f ||
                this.imageY + this.imageTransform.rect.height * 0.5f < this.ContentTransform.rect.height * 0.5f)
            {
                newY = 0;
                float scaleX = this.ContentTransform.rect.height / this.imageTransform.rect.height;
                if (this.imageTransform.localScale.x < scaleX)
                {
                    this.imageTransform.localScale = new Vector3(scaleX, scaleX, scaleX);
                }
            }
            this.imageTransform.anchoredPosition3D = new Vector3(this.imageTransform.anchoredPosition3D.x, newY, this.imageTransform.anchoredPosition3D.z);
        }
    }

    /// <summary>
    /// Current step of the sequence, called once per frame by Update; each step moves on by
    /// replacing it.
    /// </summary>
    Action comicsMode;
    float beginTicks;

    void ShowComics()
    {
        // Adding twice the frame time makes each fade last half a second.
        this.canvasGroup.alpha = Mathf.Min(1, this.canvasGroup.alpha + Time.deltaTime * 2);
        if (this.canvasGroup.alpha >= 1)
        {
            this.beginTicks = Time.time;
            this.comicsMode = this.WaitComics;
        }
    }

    void WaitComics()
    {
        if (Time.time - this.beginTicks >= 7)
        {
            // While panels remain, the comic cross-fades through black; after the last one the
            // whole comic fades out.
            if (this.currentImageIndex < this.images.Length - 1)
            {
                this.comicsMode = this.FadeToBlack;
            }
            else
            {
                this.comicsMode = this.HideComics;
            }
        }
    }

    void FadeToBlack()
    {
        float alpha = Mathf.Min(1, this.BlackItem.color.a + Time.deltaTime * 2);
        this.BlackItem.color = new Color(
            this.BlackItem.color.r,
            this.BlackItem.color.g,
            this.BlackItem.color.b,
            alpha);

        if (alpha >= 1)
        {
            this.SetComicsImage(this.currentImageIndex + 1);

            this.comicsMode = this.FadeFromBlack;
        }
    }

    void FadeFromBlack()
    {
        float alpha = Mathf.Max(0, this.BlackItem.color.a - Time.deltaTime * 2);
        this.BlackItem.color = new Color(
            this.BlackItem.color.r,
            this.BlackItem.color.g,
            this.BlackItem.color.b,
            alpha);

        if (alpha <= 0)
        {
            this.beginTicks = Time.time;
            this.comicsMode = this.WaitComics;
        }
    }

    void HideComics()
    {
        this.canvasGroup.alpha = Mathf.Max(0, this.canvasGroup.alpha - Time.deltaTime * 2);
        if (this.canvasGroup.alpha <= 0)
        {
            // Once invisible, the comic stops catching input; comicsMode stays on this step, which
            // keeps alpha at 0 on later frames.
            this.canvasGroup.blocksRaycasts = false;
            this.canvasGroup.interactable = false;
            if (this.image != null)
            {
                GameObject.Destroy(this.image.gameObject);
                this.image = null;
                this.imageTransform = null;
            }
        }
    }
}
