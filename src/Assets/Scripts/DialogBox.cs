using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Shows a speech box that opens by widening, slides its container toward a given local position,
/// and closes by shrinking. ShowDialog sets the text, callback and whether the box blocks input
/// with a continue button; OnClickContinue finishes typing, runs the callback, or hides. When the
/// width tween ends at zero the object is deactivated.
/// </summary>
public class DialogBox : MonoBehaviour
{
    public TweenAlpha twnAlpha_btnContinue, twnAlpha_block;
    public Image imgBlock;
    public bool isTyping;
    public Transform container;
    public TweenAlpha twnAlpha_dialog;
    public CanvasGroup cgDialog;
    public AudioSource asTalk;
    public Text txtDialog;
    public TweenWidthU twnWU_dialog;
    public TweenAlpha twnAlpha_container;
    public Text txtContinue;
    Vector3 targetPos;
    System.Action _callback;
    string targetContent;
    Coroutine curCor;
    float typeDelay = 0.01f, moveSpeed = 5f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (container.localPosition != targetPos)
        {
            // RealTime.deltaTime keeps the slide independent of Time.timeScale; at speed 5 and 60
            // fps each frame closes about 8% of the remaining distance.
            container.localPosition = Vector3.Lerp(container.localPosition, targetPos, RealTime.deltaTime * moveSpeed);
        }
    }

    public void OnFinishTwnWUDialog()
    {
        if (twnWU_dialog.GetComponent<RectTransform>().sizeDelta.x <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowDialog(string content, System.Action callback = null, Vector2 pos = new Vector2(),
        bool useBlocker = false, bool blockVisible = true)
    {
        // The callback is replaced on every call; with none, Continue closes the dialog.
        _callback = callback;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        twnWU_dialog.PlayForward();
        twnAlpha_container.PlayForward();
        PlayTypeDialog(content);
        targetPos = pos;
        // In blocking mode the canvas group catches clicks and the continue button fades in;
        // blockVisible only decides whether the dim overlay shows.
        if (useBlocker)
        {
            twnAlpha_btnContinue.PlayForward();
            if (blockVisible)
            {
                twnAlpha_block.PlayForward();
            }
            else
            {
                twnAlpha_block.PlayReverse();
            }

            cgDialog.interactable = true;
            cgDialog.blocksRaycasts = true;
        }
        else
        {
            twnAlpha_btnContinue.PlayReverse();
            twnAlpha_block.PlayReverse();
            cgDialog.interactable = false;
            cgDialog.blocksRaycasts = false;
        }
    }

    public void HideDialog()
    {
        twnWU_dialog.PlayReverse();
        twnAlpha_container.PlayReverse();
        cgDialog.interactable = false;
        // Hiding also releases the character controller's block when a GameManager exists.
        if (GameManager.instance != null)
        {
            GameManager.instance.charCtrl.isBlocked = false;
        }
    }

    public void PlayTypeDialog(string content)
    {
        targetContent = content;
        txtDialog.text = content;
    }

    IEnumerator PlayType(string content)
    {
        isTyping = true;
        // Waits the full open duration if the box is still narrower than the tween's end width, so
        // typing starts on a fully opened box.
        if (twnWU_dialog.GetComponent<RectTransform>().sizeDelta.x < twnWU_dialog.to)
        {
            yield return new WaitForSeconds(twnWU_dialog.duration);
        }

        char[] chrs = content.ToCharArray();


        foreach (char chr in chrs)
        {
            // isTyping doubles as the cancel flag: StopTyping clears it and the loop exits before
            // the next character.
            if (!isTyping)
            {
                break;
            }

            txtDialog.text += chr;
            yield return new WaitForSeconds(typeDelay);
        }

        isTyping = false;
    }

    public void OnClickClose()
    {
        HideDialog();
    }

    public void OnClickContinue()
    {
        // A press while typing only completes the text; a later press runs the callback or hides.
        if (isTyping)
        {
            StopTyping(false);
        }
        else if (_callback != null)
        {
            _callback();
        }
        else
        {
            HideDialog();
        }
    }

    public void StopTyping(bool clear = false)
    {
        isTyping = false;
        // Clearing also forgets the stored text; otherwise the whole stored text is shown at once.
        if (clear)
        {
            txtDialog.text = string.Empty;
            targetContent = null;
        }
        else
        {
            txtDialog.text = targetContent;
        }
    }

    void OnDisable()
    {
        // Disabling ends any typing and leaves the full text in place.
        StopTyping(false);
    }
}
