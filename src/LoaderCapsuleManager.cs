/*
 * Animates a loading bar toward the percentage held in currentScore. Each frame while the fill is
 * below 1, the shown percent closes half the gap to currentScore, moving at least one point. The
 * sprite width follows as fill times 444 times dialogsMulty.
 */
using UnityEngine;
using System.Collections;

public class LoaderCapsuleManager : MonoBehaviour
{
    public UISprite frameBackround;
    public UISprite activeSprite;
    public UISprite activeBackSprite;

    public UILabel counter;
    public UILabel loading;

    public int maxScore;

    public int currentScore;
    private float currentSize;

    public float activeFillAmount;
    private float scoreToFillAmount;
    /// <summary>
    /// Stays false until scoreToFillAmount is set one frame after Start, since Update divides by
    /// that value.
    /// </summary>
    private bool allowUpdate;


    
    void Start()
    {
        
        currentScore = 0;
        currentSize = 0;
        activeFillAmount = 0;
        StartCoroutine(StartInOneFrame());
    }

    private IEnumerator StartInOneFrame()
    {
        yield return new WaitForEndOfFrame();

        float capsuleSize = activeBackSprite.width;
        // One percent of progress equals 0.01 of fill.
        scoreToFillAmount = 0.01f;
        allowUpdate = true;
    }

    /// <summary>
    /// Places the bar 40 percent of the screen height below the parent's origin, at z -20.
    /// </summary>
    public void InitPosition()
    {
        Vector3 newPos = new Vector3(0, -GameController.Instance.screenHeight * 0.4f, -20);
        transform.localPosition = newPos;
    }

    public void Reset()
    {
        currentScore = 0;
        currentSize = 0;
        activeFillAmount = 0;
        counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";
        activeSprite.width = Mathf.RoundToInt(activeFillAmount * 444 * GameController.Instance.dialogsMulty);
        
    }
    void Update()
    {
        if (allowUpdate)
        {
            if (activeFillAmount < 1)
            {
                if (currentScore > currentSize)
                {
                    float scoreD = currentScore - currentSize;
                    // bonus is half the gap expressed in fill units, with a floor of one percent.
                    // For example, currentScore 60 starting from 0 gives a bonus of 0.3, so the
                    // counter jumps to 30, then to 45 on the next frame.
                    float bonus = (scoreD / 100 * 50) * scoreToFillAmount;
                    if (bonus < (scoreToFillAmount))
                    {
                        bonus = scoreToFillAmount;
                    }

                    currentSize += (bonus / (scoreToFillAmount));
                    if (currentSize > 100)
                    {
                        currentSize = 100;
                    }
                    counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";                   

                    activeFillAmount += bonus;
                    if (activeFillAmount > 1)
                    {
                        activeFillAmount = 1;
                    }
                    activeSprite.width = Mathf.RoundToInt(activeFillAmount * 444 * GameController.Instance.dialogsMulty);
                }
            }
        }
    }
}
