/*
 * Drives a reward wheel: a drag or the spin button starts a TweenManager spin, and when it ends a
 * screenshot is sampled at the reward marker to find which coloured segment stopped there. Event
 * listeners exist only while the object is enabled. m_bIsReady blocks new spins from the start of
 * a spin until no colour matches, or after a reward until the object is enabled again.
 */
using System.Collections;
using UnityEngine;

public class SpinWheelCanvasController : MonoBehaviour
{
    public GameObject WheelGO;
    public GameObject ArrowGO;

    public SpinWheelItem[] WheelItemsByColor;
    public GameObject RewardReference;
    public GameObject SpinButtonGO;

    /// <summary>
    /// Vector3.zero means no drag is in progress, so a drag that truly starts at the origin is
    /// ignored.
    /// </summary>
    Vector3 m_DragInitialPosition = Vector3.zero;
    public float ColorSafetyFactor = 0.05f;

    bool m_bIsReady = true;

    void Start()
    {
        
    }

    void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA, false);
        SBJB2TEEventsManager.AddListener(GameEvent.BeginDrag, OnBeginDrag, false);
        SBJB2TEEventsManager.AddListener(GameEvent.EndDrag, OnEndDrag, false);

        m_bIsReady = true;
        m_DragInitialPosition = Vector3.zero;
        SpinButtonGO.SetActive(true);
    }

    void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
        SBJB2TEEventsManager.RemoveListener(GameEvent.BeginDrag, OnBeginDrag);
        SBJB2TEEventsManager.RemoveListener(GameEvent.EndDrag, OnEndDrag);
    }

    void Update()
    {

    }

    bool OnBeginDrag(GameEvent gameEvent, object[] param)
    {
        m_DragInitialPosition = (Vector3)param[0];

        return false;
    }

    bool OnEndDrag(GameEvent gameEvent, object[] param)
    {
        if (!m_DragInitialPosition.Equals(Vector3.zero))
        {
            Vector3 v3DragEndPosition = (Vector3)param[0];
            Vector3 dragDirection = v3DragEndPosition - m_DragInitialPosition;

            float distance = Vector3.Distance(m_DragInitialPosition, v3DragEndPosition);
            // Maps drag length above the minimum onto the screen width: with minimum 50 and width
            // 1050, a 550-pixel drag gives 0.5. A drag below the minimum gives a negative force,
            // which StartSpinningWheel replaces with a random one.
            float force = (distance - InputManager.Instance.DragDropMinDistance) / (Screen.width - InputManager.Instance.DragDropMinDistance);

            // A leftward drag (negative x) spins forward.
            StartSpinningWheel(dragDirection.x < 0, force);

            m_DragInitialPosition = Vector3.zero;
        }
        return false;
    }

    /// <summary>
    /// Any negative force, including the default, becomes a random value between 0 and 1. The call
    /// is ignored while a spin is pending or when the arena, tween manager or wheel is missing.
    /// </summary>
    public void StartSpinningWheel(bool forward = true, float force = -1)
    {
        if (force < 0)
        {
            force = Random.Range(0f, 1f);
        }
        if (ArenaManager.isLoaded && WheelGO != null && TweenManager.isLoaded && m_bIsReady)
        {
            TweenManager.Instance.PlaySpinWheelAnimation(WheelGO, ArrowGO, forward, force, OnCompleteSpinWheelAnimation);
            m_bIsReady = false;
            SpinButtonGO.SetActive(false);
        }
    }

    void OnCompleteSpinWheelAnimation()
    {
        // Rewrites the angle as the same rotation minus a full turn, so 30 becomes -330.
        if (WheelGO.transform.localEulerAngles.z > 0)
            WheelGO.transform.localEulerAngles = new Vector3(0, 0, WheelGO.transform.localEulerAngles.z - 360);


        StartCoroutine(ComputeRewardBasedOnPixel());
    }
    IEnumerator ComputeRewardBasedOnPixel()
    {
        // Waits until the frame is rendered so ReadPixels captures the finished screen.
        yield return new WaitForEndOfFrame();

        RectTransform rewardReferenceTransform2D = RewardReference.GetComponent<RectTransform>();

        Texture2D myTexture = new Texture2D(Screen.width, Screen.height);
        myTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        myTexture.Apply();

        // The sample points are the marker's pivot and its four rect corners, converted to world
        // space and used directly as pixel coordinates.
        Vector3[] rewardedReferencesInWorldCoordinates = new Vector3[]
        {
        RewardReference.transform.TransformPoint(Vector3.zero),
        RewardReference.transform.TransformPoint(new Vector3(rewardReferenceTransform2D.rect.xMax, rewardReferenceTransform2D.rect.yMax, 0)),
        RewardReference.transform.TransformPoint(new Vector3(rewardReferenceTransform2D.rect.xMin, rewardReferenceTransform2D.rect.yMax, 0)),
        RewardReference.transform.TransformPoint(new Vector3(rewardReferenceTransform2D.rect.xMax, rewardReferenceTransform2D.rect.yMin,0)),
        RewardReference.transform.TransformPoint(new Vector3(rewardReferenceTransform2D.rect.xMin, rewardReferenceTransform2D.rect.yMin, 0))
        };

        // Items are tried in array order, and the first whose colour is within ColorSafetyFactor
        // at any sample point wins. For example, red 0.8 with factor 0.05 accepts pixel reds
        // strictly between 0.75 and 0.85. Alpha is not compared.
        for(int i = 0; i < WheelItemsByColor.Length; i++)
        {
            SpinWheelItem spinWheelItemByColor = WheelItemsByColor[i];
            
            for(int rr = 0; rr < rewardedReferencesInWorldCoordinates.Length; rr++)
            {
                Color pixelColor = myTexture.GetPixel((int)rewardedReferencesInWorldCoordinates[rr].x, (int)rewardedReferencesInWorldCoordinates[rr].y);
                Debug.Log("SpinWheelItem.Color:" + spinWheelItemByColor.Color + " VS PixelColor:" + pixelColor);
                if ((spinWheelItemByColor.Color.r - ColorSafetyFactor < pixelColor.r && pixelColor.r < spinWheelItemByColor.Color.r + ColorSafetyFactor)
                    && (spinWheelItemByColor.Color.g - ColorSafetyFactor < pixelColor.g && pixelColor.g < spinWheelItemByColor.Color.g + ColorSafetyFactor)
                    && (spinWheelItemByColor.Color.b - ColorSafetyFactor < pixelColor.b && pixelColor.b < spinWheelItemByColor.Color.b + ColorSafetyFactor)
                    && ArenaManager.isLoaded)
                {
                    Destroy(myTexture);
                    ArenaManager.Instance.OnSpinWheelReward(spinWheelItemByColor.Coins);
                    yield break;
                  }
             }
        }

        // No item's colour under the arrow: the wheel can be spun again
        Destroy(myTexture);
        m_bIsReady = true;
        SpinButtonGO.SetActive(true);
    }

    bool OnPressedA(GameEvent gameEvent, object[] param)
    {
        // The A button only forwards to ArenaManager and does not start a spin here.
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
        {
            ArenaManager.Instance.OnPushSpinWheel();
        }
        return false;
    }
}
