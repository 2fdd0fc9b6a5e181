using UnityEngine;
using UnityEngine.EventSystems;
using System;


public class InputManager : MonoBehaviour
{
    private static InputManager instance = null;

    #region Properties
    public SBJB2TEInputs CurrentInput;
    private bool _bIsCursorEnabled = false;
    public static bool isLoaded = false;
    private float m_fOldHorizontalInput;
    private float m_fOldVerticalInput;

    private float m_fResetAxisTimer;

    [Tooltip("Size of the directional dead zone.\nDirectional values within this range map to neutral (0.0)")]
    public float DirectionalSensitivity = 0.3f;

    [Tooltip("If player holds pad/stick in same direction during this seconds new event will be triggered")]
    public float HoldAxisTimeLimit = 1.5f;

    [Tooltip("Minimum distance to detect a drag&drop event")]
    public float DragDropMinDistance = 10f;
    private Vector3 m_DragInitialPosition = Vector3.zero;

    #endregion

    #region Public Methods

    public ControllerInfo CurrentControllerInfo { get; private set; }

    public bool IsCursorEnabled
    {
        get
        {
            return _bIsCursorEnabled;
        }

        set
        {
            _bIsCursorEnabled = value;
            if (_bIsCursorEnabled)
            {
                if (!Cursor.visible)
                {
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
            }
            else
            {
                if (Cursor.visible)
                {
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }
    }

    private void EnableInput(SBJB2TEInputs input)
    {
        CurrentInput |= input;
        if (input.Equals(SBJB2TEInputs.CONTROLLER) && IsAvailable(SBJB2TEInputs.MOUSE))
        {
            DisableInput(SBJB2TEInputs.MOUSE);
            IsCursorEnabled = false;
        }
        else if (input.Equals(SBJB2TEInputs.MOUSE) && IsAvailable(SBJB2TEInputs.CONTROLLER))
        {
            DisableInput(SBJB2TEInputs.CONTROLLER);
            IsCursorEnabled = true;
        }
    }

    private void DisableInput(SBJB2TEInputs input)
    {
        CurrentInput = CurrentInput & ~input;
    }

    public static InputManager Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

    #region Misc Methods


    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        m_fOldHorizontalInput = 0.0f;
        m_fOldVerticalInput = 0.0f;

        // only creating one copy per game instance
        CurrentControllerInfo = new ControllerInfo();
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("<b>[InputManager]</b> initialized");
        CurrentInput = SBJB2TEInputs.NONE;
        isLoaded = true;
    }

    private void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.ControllerConnected, OnControllerConnected);
        SBJB2TEEventsManager.AddListener(GameEvent.ControllerDisconnected, OnControllerDisconnected);
    }

    private void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.ControllerConnected, OnControllerConnected);
        SBJB2TEEventsManager.RemoveListener(GameEvent.ControllerDisconnected, OnControllerDisconnected);
    }

    // Update is called once per frame
    void Update()
    {
        if (CurrentControllerInfo != null)
        {
            CurrentControllerInfo.Update();
        }

        CheckInputs();
    }

    private void CheckInputs()
    {
        if (Input.anyKeyDown)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                EnableInput(SBJB2TEInputs.MOUSE);
            }
            else
            {
                EnableInput(SBJB2TEInputs.KEYBOARD);
            }
        }

        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
        {
            EnableInput(SBJB2TEInputs.MOUSE);
        }

        if (Input.touchSupported)
        {
            EnableInput(SBJB2TEInputs.TOUCH);
        }

        if (CurrentControllerInfo == null)
        {
            DisableInput(SBJB2TEInputs.CONTROLLER);
        }
        else
        {
            // controller not connected
            if (CurrentControllerInfo.IsConnected == false)
            {
                DisableInput(SBJB2TEInputs.CONTROLLER);
            }
            else
            {
                if (Input.GetButtonDown("XBOX_ButtonA") || Input.GetButtonDown("PS4_Cross"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonB") || Input.GetButtonDown("PS4_Circle"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonX") || Input.GetButtonDown("PS4_Square"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonY") || Input.GetButtonDown("PS4_Triangle"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonLeftShoulder") || Input.GetButtonDown("PS4_L1"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonRightShoulder") || Input.GetButtonDown("PS4_R1"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonStart") || Input.GetButtonDown("PS4_Options"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (Input.GetButtonDown("XBOX_ButtonBack") || Input.GetButtonDown("PS4_TouchPad"))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }

                if (!(PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PS4)
                    || PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PSVITA))
                    && (Input.GetAxis("ControllerHorizontal") != 0
                    || Input.GetAxis("XBOX360_ControllerDPadHorizontal") != 0
                    || Input.GetAxis("ControllerVertical") != 0
                    || Input.GetAxis("XBOX360_ControllerDPadVertical") != 0))
                {
                    EnableInput(SBJB2TEInputs.CONTROLLER);
                }
            }
        }

        LogCurrentInput();
    }

    private void LateUpdate()
    {
        bool bUpPressed = false, bDownPressed = false, bRightPressed = false, bLeftPressed = false;
        //Get status of axis Hand Control

        float vertical = GetVertical();
        if (Mathf.Approximately(m_fOldVerticalInput, 0.0f))
        {
            if (vertical > DirectionalSensitivity)
            {
                bUpPressed = true;
                m_fOldVerticalInput = vertical;
            }
            else if (vertical < (DirectionalSensitivity * -1))
            {
                bDownPressed = true;
                m_fOldVerticalInput = vertical;
            }
        }

        float horizontal = GetHorizontal();
        if (Mathf.Approximately(m_fOldHorizontalInput, 0.0f))
        {
            if (horizontal > DirectionalSensitivity)
            {
                bRightPressed = true;
                m_fOldHorizontalInput = horizontal;
            }
            else if (horizontal < (DirectionalSensitivity * -1))
            {
                bLeftPressed = true;
                m_fOldHorizontalInput = horizontal;
            }
        }

        if (bUpPressed && bRightPressed) // Up Right
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedUpRight);
        }
        else if (bRightPressed && bDownPressed) // Right Down
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedRightDown);
        }
        else if (bDownPressed && bLeftPressed) // Down Left
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedDownLeft);
        }
        else if (bLeftPressed && bUpPressed) // Left Up
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedLeftUp);
        }
        else if (bUpPressed) // Up
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedUp);
        }
        else if (bRightPressed) // Right
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedRight);
        }
        else if (bDownPressed) // Down
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedDown);
        }
        else if (bLeftPressed) // Left
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedLeft);
        }

        // Resets Axes map values to initial after a few seconds being pressed
        if ((m_fOldVerticalInput <= DirectionalSensitivity * (-1) && vertical <= DirectionalSensitivity * (-1)) ||
            (m_fOldVerticalInput >= DirectionalSensitivity && vertical >= DirectionalSensitivity) ||
            (m_fOldHorizontalInput <= DirectionalSensitivity * (-1) && horizontal <= DirectionalSensitivity * (-1)) ||
            (m_fOldHorizontalInput >= DirectionalSensitivity && horizontal >= DirectionalSensitivity))
        {
            m_fResetAxisTimer += Time.deltaTime;
            if (m_fResetAxisTimer > HoldAxisTimeLimit)
            {
                Input.ResetInputAxes();
                m_fOldVerticalInput = 0.0f;
                m_fOldHorizontalInput = 0.0f;
                m_fResetAxisTimer = 0.0f;
            }
        }
        else // Restart
        {
            m_fOldVerticalInput = 0.0f;
            m_fResetAxisTimer = 0.0f;

            if (horizontal > (DirectionalSensitivity * (-1)) && horizontal < DirectionalSensitivity)
            {
                m_fOldHorizontalInput = 0.0f;
            }

            if (vertical > (DirectionalSensitivity * (-1)) && vertical < DirectionalSensitivity)
            {
                m_fOldVerticalInput = 0.0f;
            }
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            SBJB2TEEventsManager.Send(GameEvent.Click);
        }


        if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("XBOX_ButtonA") || Input.GetButtonDown("PS4_Cross"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonA);
        }

        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("XBOX_ButtonB") || Input.GetButtonDown("PS4_Circle"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonB);
        }

        if (Input.GetButtonDown("XBOX_ButtonX") || Input.GetButtonDown("PS4_Square"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonX);
        }

        if (Input.GetButtonDown("XBOX_ButtonY") || Input.GetButtonDown("PS4_Triangle"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonY);
        }

        if (Input.GetButtonDown("XBOX_ButtonLeftShoulder") || Input.GetButtonDown("PS4_L1"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonL);
        }

        if (Input.GetButtonDown("XBOX_ButtonRightShoulder") || Input.GetButtonDown("PS4_R1"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedButtonR);
        }

        if (Input.GetButtonDown("XBOX_ButtonStart") || Input.GetButtonDown("PS4_Options"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedStart);
        }

        if (Input.GetButtonDown("XBOX_ButtonBack") || Input.GetButtonDown("PS4_TouchPad"))
        {
            SBJB2TEEventsManager.Send(GameEvent.PressedBack);
        }

        if (m_DragInitialPosition.Equals(Vector3.zero))
        {
#if UNITY_EDITOR || UNITY_PS4
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // We check a single touch
                OnDrag(Input.GetTouch(0).position);
            }
            else if (Input.GetMouseButton(0))
            {
                OnDrag(Input.mousePosition);
            }
#elif UNITY_ANDROID || UNITY_IOS || UNITY_WP8
            if(Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // We check a single touch
                    OnDrag(Input.GetTouch(0).position);
                }
            }
#endif
        }
        else
        {
#if UNITY_EDITOR || UNITY_PS4
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                OnDrop(Input.GetTouch(0).position);
            }
            else if (!Input.GetMouseButton(0))
            {
                OnDrop(Input.mousePosition);
            }
#elif UNITY_ANDROID || UNITY_IOS || UNITY_WP8
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    OnDrop(Input.GetTouch(0).position);
                }
            }
#endif
        }
    }

    private void OnDrag(Vector3 position)
    {
        // We keep the initial position in order to detect is it's really a drag&drop
        m_DragInitialPosition = position;
        SBJB2TEEventsManager.Send(GameEvent.BeginDrag, m_DragInitialPosition);
    }

    private void OnDrop(Vector3 position)
    {
        float distance = Vector3.Distance(m_DragInitialPosition, position);

        if (distance > DragDropMinDistance)
        {
            SBJB2TEEventsManager.Send(GameEvent.EndDrag, position);
        }
        m_DragInitialPosition = Vector3.zero;
    }

    public void OnPointerEnter(GameObject _gameObject)
    {
        if(_gameObject != null)
        {
            SBJB2TEEventsManager.Send(GameEvent.PointerEnter, _gameObject);
        }
    }

    private float GetHorizontal()
    {
        float result = 0f;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            result = -1;
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            result = 1;
        }
        else if (IsAvailable(SBJB2TEInputs.CONTROLLER))
        {
            if (!(PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PS4)
                || PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PSVITA)
                || PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.XBOXONE))
                && (CurrentControllerInfo.Is(ControllerInfo.CONTROLLER_XBOX_ONE)
                || CurrentControllerInfo.Is(ControllerInfo.CONTROLLER_XBOX_360)))
            {
                result += Input.GetAxis("ControllerHorizontal");
                result += Input.GetAxis("XBOX360_ControllerDPadHorizontal");
            }

        }

        return Mathf.Clamp(result, -1, 1);
    }

    public float GetVertical()
    {
        float result = 0f;

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            result = 1;
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            result = -1;
        }
        else if (IsAvailable(SBJB2TEInputs.CONTROLLER))
        {
            if (!(PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PS4)
                || PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.PSVITA)
                || PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.XBOXONE))
                && (CurrentControllerInfo.Is(ControllerInfo.CONTROLLER_XBOX_ONE)
                || CurrentControllerInfo.Is(ControllerInfo.CONTROLLER_XBOX_360)))
            {
                result += Input.GetAxis("ControllerVertical");
                result += Input.GetAxis("XBOX360_ControllerDPadVertical");
            }

        }

        return Mathf.Clamp(result, -1, 1);
    }

    public bool IsAvailable(SBJB2TEInputs availableInput)
    {
        return ((CurrentInput & availableInput) == availableInput);
    }
    #endregion

    #region Event Handler Methods
    /// <summary>
    /// Will be processed when a controller is connected
    /// </summary>
    /// <param name="gameEvent">GameEvent</param>
    /// <param name="param">Original parameters of the event</param>
    bool OnControllerConnected(GameEvent gameEvent, object[] param)
    {
        EnableInput(SBJB2TEInputs.CONTROLLER);
        return false;
    }

    /// <summary>
    /// Will be processed when a controller is disconnected
    /// </summary>
    /// <param name="gameEvent">GameEvent</param>
    /// <param name="param">Original parameters of the event</param>
    bool OnControllerDisconnected(GameEvent gameEvent, object[] param)
    {
        DisableInput(SBJB2TEInputs.CONTROLLER);
        return false;
    }

    public void LogCurrentInput()
    {
        string result = "Player is using:";

        if (IsAvailable(SBJB2TEInputs.KEYBOARD))
        {
            result += " Keyboard |";
        }

        if (IsAvailable(SBJB2TEInputs.MOUSE))
        {
            result += " Mouse |";
        }

        if (IsAvailable(SBJB2TEInputs.TOUCH))
        {
            result += " Touch |";
        }

        if (IsAvailable(SBJB2TEInputs.CONTROLLER))
        {
            result += " Controller |";
        }
    }
    #endregion
}
