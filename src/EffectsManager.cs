using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen's short effects. Each one creates an image or a text under this object, tweens
/// it, removes it and then calls onComplete, which may be null.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public Image flyImagePrf;
    public Text flyTextPrf;
    public BubbleTips bubbleTipsPrf;

    public Sprite spIconCoin;
    public Sprite spIconFruit;
    public Sprite spIconSunlight;
    public Sprite spIconDrip;
    public Sprite spIconGrass;
    public Sprite spLight;

    const float flyTime = 0.8f;
    const float textTime = 1f;

    private static EffectsManager instance;

    /// <summary>
    /// The EffectsManager object on the main canvas, found on first use.
    /// </summary>
    public static EffectsManager GetInstance()
    {
        if (instance == null)
        {
            instance = GameMain.GetInstance().mainCanvas.transform.Find("EffectsManager").GetComponent<EffectsManager>();
        }
        return instance;
    }

    /// <summary>
    /// A sun light grows over the whole screen.
    /// </summary>
    public void PlayFullSunshineEffect(Action onComplete)
    {
        Image img = Instantiate(flyImagePrf, transform);
        img.sprite = spIconSunlight;
        img.transform.localPosition = Vector3.zero;
        img.transform.localScale = Vector3.zero;
        LeanTween.scale(img.gameObject, Vector3.one * 3f, textTime).setEaseOutQuart().setOnComplete(() =>
        {
            Destroy(img.gameObject);
            onComplete?.Invoke();
        });
    }

    /// <summary>
    /// A coin flies to the coin counter, or an apple to the basket counter.
    /// </summary>
    public void PlayFlyAppleOrCoin(Vector3 worldPos, bool isCoin, Action onComplete)
    {
        Text counter = isCoin ? GameMain.GetInstance().CoinText : GameMain.GetInstance().AppleText;
        FlyImage(isCoin ? spIconCoin : spIconFruit, Vector3.one, worldPos, counter.transform.position, onComplete);
    }

    public void PlayAddCoinTextEffect(Transform at, float num, Action onComplete = null)
    {
        PopText(at.position, "+" + num.ToString("0.##"), onComplete);
    }

    public void PlayAddAppleTextEffect(Transform at, int num)
    {
        PopText(at.position, "+" + num, null);
    }

    /// <summary>
    /// A light flashes on the apple as it reaches its next stage.
    /// </summary>
    public void PlayAppleChangeEffect(Transform at, Action onComplete)
    {
        Image img = Instantiate(flyImagePrf, transform);
        img.sprite = spLight;
        img.transform.position = at.position;
        img.transform.localScale = Vector3.zero;
        LeanTween.scale(img.gameObject, Vector3.one, 0.5f).setEaseOutBack().setOnComplete(() =>
        {
            Destroy(img.gameObject);
            onComplete?.Invoke();
        });
    }

    /// <summary>
    /// Sun flies from worldPos to the accelerate button, where "+num" pops up.
    /// </summary>
    public void MoveToAccelerateSunBtn(Vector3 scale, Vector3 worldPos, float num, Action onComplete)
    {
        Vector3 to = GameMain.GetInstance().accelerateSunBtn.transform.position;
        FlyImage(spIconSunlight, scale, worldPos, to, () =>
        {
            PopText(to, "+" + num.ToString("0.##"), null);
            onComplete?.Invoke();
        });
    }

    public void PlaySubSunshineTextEffect(Transform at, float num)
    {
        PopText(at.position, "-" + num.ToString("0.##"), null);
    }

    /// <summary>
    /// A bubble at localPos under this object; it stays until it is closed.
    /// </summary>
    public BubbleTips ShowBubbleTips(Vector3 localPos, string title, string msg)
    {
        BubbleTips tips = Instantiate(bubbleTipsPrf, transform);
        tips.transform.localPosition = localPos;
        tips.SetInfo(title, msg);
        return tips;
    }

    /// <summary>
    /// A drop flies from one point to the other, where "+value" pops up.
    /// </summary>
    public void DropJumpToHole(Vector3 scale, Vector3 from, Vector3 to, decimal value, Action onComplete)
    {
        FlyImage(spIconDrip, scale, from, to, () =>
        {
            PopText(to, "+" + Constant.WaterNumFormat(value), null);
            onComplete?.Invoke();
        });
    }

    public void PlayAddWaterDropEffect(Transform at, float num)
    {
        PopText(at.position, "+" + Constant.WaterNumFormat((decimal)num), null);
    }

    public void PlaySubWaterTextEffect(Transform at, float num)
    {
        PopText(at.position, "-" + Constant.WaterNumFormat((decimal)num), null);
    }

    /// <summary>
    /// A weed shrinks away at the cut-grass button; pos is the cleared plot's id.
    /// </summary>
    public void PlayCutGrassEffect(string pos, Action onComplete)
    {
        Image img = Instantiate(flyImagePrf, transform);
        img.sprite = spIconGrass;
        img.transform.position = GameMain.GetInstance().cutGrassBtn.transform.position;
        LeanTween.scale(img.gameObject, Vector3.zero, 0.5f).setOnComplete(() =>
        {
            Destroy(img.gameObject);
            onComplete?.Invoke();
        });
    }

    private void FlyImage(Sprite sprite, Vector3 scale, Vector3 from, Vector3 to, Action onComplete)
    {
        Image img = Instantiate(flyImagePrf, transform);
        img.sprite = sprite;
        img.transform.position = from;
        img.transform.localScale = scale;
        img.transform.LeanMove(to, flyTime).setEaseInOutSine().setOnComplete(() =>
        {
            Destroy(img.gameObject);
            onComplete?.Invoke();
        });
    }

    /// <summary>
    /// A text rises a little from worldPos and fades out.
    /// </summary>
    private void PopText(Vector3 worldPos, string str, Action onComplete)
    {
        Text text = Instantiate(flyTextPrf, transform);
        text.text = str;
        text.transform.position = worldPos;
        text.gameObject.LeanMoveY(worldPos.y + 1f, textTime);
        Constant.FadeOut(text.gameObject, textTime, () =>
        {
            Destroy(text.gameObject);
            onComplete?.Invoke();
        });
    }
}
