/*
 * Animates a speed boost over two columns of scrolling trees. While running, Update steps through
 * rise, hold and fall phases timed by crtNosTime. NosUp and NosDown each move the boost height,
 * the progress width, the air alpha and the tree speed by the same fraction of their full ranges,
 * then scroll the trees through UpdateTree, which moves any tree that falls past the bottom back
 * above the others. OnEnable resets everything to rest, and RestartNOS starts a new boost.
 */
using UnityEngine;
using UnityEngine.UI;

public class NOS : MonoBehaviour
{
    public Image imgAir;
    public RectTransform rtNos;
    public RectTransform rtProgress;
    public GameObject objProgressEffect;
    public GameObject objLeftTrees;
    public GameObject objRightTrees;

    //===
    const int treeCount = 16;
    //上一个树下限到下一个树下限基础距离
    const float treeSpace = 170f;
    //树的底部Y轴坐标,小于则回到顶部
    const float bottomTreeY = -2550f;
    //树最小滚动速度
    const float treeMinSpeed = 600f;
    //树最大滚动速度
    const float treeMaxSpeed = 2600f;
    //NOS从最小高度到最大高度
    const float nosMinHeight = 46f;
    const float nosMaxHeight = 246f;
    //进度条从最小长度到最大长度
    const float progressLength = 394f;
    //上浮动画持续时间
    const float nosUpTime = 0.3f;
    //保持动画持续时间
    const float nosHoldTime = 0.5f;
    //下降动画持续时间
    const float nosDownTime = 0.3f;

    //===
    //当前动画时间
    float crtNosTime;
    //当前树的滚动速度
    float crtTreeSpeed;
    //是否正在滚动
    bool isRunning;
    //左侧树节点
    readonly RectTransform[] leftTreesRt = new RectTransform[treeCount];
    //右侧树节点
    readonly RectTransform[] rightTreesRt = new RectTransform[treeCount];

    /// <summary>
    /// The clock starts at the end of the hold phase, which sends Update straight into the falling
    /// branch. That branch keeps every value clamped at its minimum, so the trees scroll at 600
    /// until RestartNOS is called.
    /// </summary>
    void OnEnable()
    {
        //气体特效不可见
        var c = imgAir.color;
        c.a = 0;
        imgAir.color = c;
        //初始化节点尺寸等
        var anchor = rtNos.sizeDelta;
        anchor.y = nosMinHeight;
        rtNos.sizeDelta = anchor;

        var anchorP = rtProgress.sizeDelta;
        anchorP.x = 0;
        rtProgress.sizeDelta = anchorP;

        objProgressEffect.SetActive(false);
        //重置动画曲线时间
        crtNosTime = nosUpTime + nosHoldTime;

        //重置下滑速度
        crtTreeSpeed = treeMinSpeed;
    }

    public void SetRunning(bool running)
    {
        isRunning = running;
    }

    /// <summary>
    /// 重新加速
    /// </summary>
    public void RestartNOS()
    {
        crtNosTime = 0;
    }

    /// <summary>
    /// Caches the first 16 children of each tree container, so each container needs at least that
    /// many children with RectTransforms.
    /// </summary>
    void Start()
    {
        for(int i=0;i<treeCount;i++)
        {
            leftTreesRt[i] = objLeftTrees.transform.GetChild(i).GetComponent<RectTransform>();
            rightTreesRt[i] = objRightTrees.transform.GetChild(i).GetComponent<RectTransform>();
        }
    }

    void Update()
    {
        //非滚动中不刷新
        if (!isRunning)
            return;

        //动画阶段，根据加速时间切换
        if (crtNosTime < nosUpTime)
        {
            // rate is the share of the full range covered this frame. For example, a deltaTime of
            // 0.03 gives 0.1, which raises the height by 20, the progress by 39.4, the alpha by
            // 0.1 and the tree speed by 200; the rise therefore lasts 0.3 seconds.
            NosUp(Time.deltaTime / nosUpTime);
            crtNosTime += Time.deltaTime;
        }
        else if (crtNosTime < (nosUpTime + nosHoldTime))
        {
            // During the hold, NosUp keeps every value clamped at its maximum. On the frame that
            // crosses the end of the hold, only the time past that point is applied as the first
            // part of the fall.
            if (crtNosTime + Time.deltaTime > (nosUpTime + nosHoldTime))
            {
                var dlt = crtNosTime + Time.deltaTime - nosUpTime - nosHoldTime;
                NosDown(dlt / nosDownTime);
            }
            else
            {
                NosUp(Time.deltaTime / nosUpTime);
            }
            crtNosTime += Time.deltaTime;

        }
        else
        {
            // crtNosTime stops advancing here. NosDown runs every frame and stays clamped at the
            // minimum once the fall is over.
            NosDown(Time.deltaTime / nosDownTime);
        }
    }

    void NosUp(float rate)
    {
        var anchor = rtNos.sizeDelta;
        anchor.y += (nosMaxHeight - nosMinHeight) * rate;
        var anchorP = rtProgress.sizeDelta;
        anchorP.x += progressLength * rate;
        var c = imgAir.color;
        c.a += rate;

        crtTreeSpeed += (treeMaxSpeed - treeMinSpeed) * rate;

        // Only the height is tested. When it passes the top, the progress, alpha and tree speed
        // snap to their maxima at the same time, so all four stay in step.
        if (anchor.y > nosMaxHeight)
        {
            anchor.y = nosMaxHeight;
            anchorP.x = progressLength;
            c.a = 1;
            crtTreeSpeed = treeMaxSpeed;
        }

        if (!objProgressEffect.activeSelf)
            objProgressEffect.SetActive(true);

        rtNos.sizeDelta = anchor;
        rtProgress.sizeDelta = anchorP;
        imgAir.color = c;

        UpdateTree();
    }

    void NosDown(float rate)
    {
        var anchor = rtNos.sizeDelta;
        anchor.y -= (nosMaxHeight - nosMinHeight) * rate;
        var anchorP = rtProgress.sizeDelta;
        anchorP.x -= progressLength * rate;
        var c = imgAir.color;
        c.a -= rate;

        crtTreeSpeed -= (treeMaxSpeed - treeMinSpeed) * rate;

        // Mirrors the clamp in NosUp and snaps all four values to their minima. The progress
        // effect turns off once the progress width reaches zero.
        if (anchor.y < nosMinHeight)
        {
            anchor.y = nosMinHeight;
            anchorP.x = 0;
            c.a = 0;
            crtTreeSpeed = treeMinSpeed;
        }

        if(anchorP.x <= 0 && objProgressEffect.activeSelf)
            objProgressEffect.SetActive(false);

        rtNos.sizeDelta = anchor;
        rtProgress.sizeDelta = anchorP;
        imgAir.color = c;

        UpdateTree();
    }

    private void UpdateTree()
    {
        // Every tree moves down by speed times deltaTime each frame. For example, 600 × 0.02 moves
        // each tree 12 units.
        float deltaPos = crtTreeSpeed * Time.deltaTime;
        //所有树向下滑动
        for (int j = 0; j < treeCount; j++)
        {
            RectTransform leftRctf = leftTreesRt[j];
            RectTransform rightRctf = rightTreesRt[j];
            var posl = leftRctf.anchoredPosition;
            posl.y -= deltaPos;
            leftRctf.anchoredPosition = posl;

            var posR = rightRctf.anchoredPosition;
            posR.y -= deltaPos;
            rightRctf.anchoredPosition = posR;
        }

        //当某个树已经滑到底部时
        for (int i = 0; i < treeCount; i++)
        {
            // The neighbour index wraps, so tree 15 uses tree 0.
            var i_p1 = i + 1;
            if (i_p1 >= treeCount) i_p1 -= treeCount;

            var nLeftRctf = leftTreesRt[i];
            // A tree below -2550 takes tree i_p1's whole anchored position, x included, and is
            // then placed 170 units above it.
            if (nLeftRctf.anchoredPosition.y < bottomTreeY)
            {
                var rctfPoint = leftTreesRt[i_p1];
                var pointPos = rctfPoint.anchoredPosition;
                pointPos.y += treeSpace;
                nLeftRctf.anchoredPosition = pointPos;
            }

            var nRightRctf = rightTreesRt[i];
            if (nRightRctf.anchoredPosition.y < bottomTreeY)
            {
                var rctfPoint = rightTreesRt[i_p1];
                var pointPos = rctfPoint.anchoredPosition;
                pointPos.y += treeSpace;
                nRightRctf.anchoredPosition = pointPos;
            }
        }
    }
}
