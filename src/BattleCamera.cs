/*
 * Moves the battle camera between boards and shooting views in response to BattleSystemNotofier
 * events, and reports back through CameraReady once most moves end. The camera's pose is held as
 * four numbers (XAngle, YAngle, ZAngle, Scale). Their setters clamp or wrap each value and push it
 * onto the m_xAxes, m_zAxes and m_ZoomTransform transforms. The pose is also packed into Vector4
 * snapshots as x, y, z, w. Other BattleCamera instances act as preset viewpoints: the one whose Z
 * rotation is nearest becomes the target, and DOTween moves this transform to its position. Awake
 * subscribes to the notifier, and FinishBattle, run on win, loss or destroy, removes the same
 * handlers.
 */
using UnityEngine;
using DG.Tweening;

public class BattleCamera : MonoBehaviour
{
    public BattleSystemNotofier m_battleSystem;

    /// <summary>
    /// Позиция для следующего хода игрока
    /// </summary>
    public BattleCamera m_playerTurnPos;
    public BattleCamera[] m_playerShootCam;
    public BattleCamera[] m_EnemyShootCam;

    public GameSettingsSystem m_gameSettings;

    /// <summary>
    /// Вектор положения камеры в момент перемещения
    /// </summary>
    Vector3 m_currentPosition;
    /// <summary>
    /// Позиция камеры в положении выстрела - перемещеится сюда за время FlyTimeToAnimationPos
    /// </summary>
    Vector3 m_targetPosition;

    /// <summary>
    /// Height forced onto this camera and every preset viewpoint in Awake when the game is not
    /// local.
    /// </summary>
    public const float NetworkCameraY = 6.45f;

    /// <summary>
    /// Remaining flight time; OnPlayerReady and ToEnemyBoard pad it to 1.5 s beyond
    /// FlyTimeToAnimationPos.
    /// </summary>
    float m_flyTyme;

    /// <summary>
    /// Наклон доски в перспективе
    /// горизонтальный наклон, назад вперед
    /// </summary>
    [SerializeField] private float m_XAngle;
    /// <summary>
    /// Поворот доски вокруг оси Y
    /// </summary>
    [SerializeField] private float m_YAngle;
    /// <summary>
    /// Поворот вокруг оси Z, определяет проекцию
    /// </summary>
    [SerializeField] private float m_ZAngle;

    /// <summary>
    /// Stored negated: Scale returns -m_Scale, so the default -10 reads as a zoom distance of 10.
    /// </summary>
    [SerializeField] private float m_Scale = -10f;

    /// <summary>
    /// Родитель с наклоном по X
    /// </summary>
    public Transform m_xAxes;
    public Transform m_zAxes;
    public Transform m_ZoomTransform;

    Vector3 m_mouseLastPos;

    public float m_minZoomDistance = 9;
    public float m_maxZoomDistance = 18;
    /// <summary>
    /// Lower bound for XAngle and, mirrored, the allowed range for YAngle.
    /// </summary>
    public float m_minXAngle = -70;

    [SerializeField]
    public float XAngle
    {
        get
        {
            return m_XAngle;
        }
        // Without m_xAxes the value is stored unclamped. Otherwise values in (0, 90) or (-360.1,
        // -270) snap to 0, and negatives below m_minXAngle rise to it; with -70, 45 becomes 0,
        // -300 becomes 0 and -80 becomes -70, while -50 and 120 stay.
        set
        {
            m_XAngle = value;

            if (m_xAxes == null)
                return;

            var angles = m_xAxes.localEulerAngles;
            float minAngle = m_minXAngle;

            if (((m_XAngle > 0) && (m_XAngle < 90)) || (m_XAngle > -360.1 && m_XAngle < -360 + 90))
            {
                m_XAngle = 0;
            }
            else if (m_XAngle < minAngle && m_XAngle < 0)
            {
                m_XAngle = minAngle;
            }

            angles.x = m_XAngle;
            m_xAxes.localEulerAngles = angles;
        }
    }

    [SerializeField]
    public float YAngle
    {
        get
        {
            return m_YAngle;
        }
        // Returns early when m_zAxes is unset. Otherwise clamps into [m_minXAngle, -m_minXAngle],
        // -70 to 70 by default, so 85 becomes 70, and writes the result as the y euler angle of
        // m_xAxes.
        set
        {
            m_YAngle = value;

            if (m_zAxes == null)
                return;

            var angles = m_xAxes.localEulerAngles;

            var minAngle = m_minXAngle;

            if (m_YAngle < minAngle && m_YAngle < 0)
            {
                m_YAngle = minAngle;
            }
            else if (m_YAngle > -minAngle && m_YAngle > 0)
            {
                m_YAngle = -minAngle;
            }

            angles.y = m_YAngle;
            m_xAxes.localEulerAngles = angles;
        }
    }

    [SerializeField]
    public float ZAngle
    {
        get
        {
            return m_ZAngle;
        }
        // A negative value is lifted by one turn, -30 becoming 330, before it becomes the z
        // rotation of m_zAxes; with m_zAxes unset it is stored as given.
        set
        {
            m_ZAngle = value;
            if (m_zAxes == null)
                return;

            var angles = m_zAxes.localEulerAngles;

            m_ZAngle = value;
            if (m_ZAngle < 0)
                m_ZAngle += 360f;
            angles.z = m_ZAngle;
            m_zAxes.localEulerAngles = angles;
        }
    }

    [SerializeField]
    public float Scale
    {
        get
        {
            return -m_Scale;
        }
        // The value is negated for storage and, when m_ZoomTransform exists, limited so the zoom
        // distance lies between m_minZoomDistance and m_maxZoomDistance; setting 25 stores -18,
        // puts the zoom transform at local z -18, and Scale then reads 18.
        set
        {
            m_Scale = -value;
            if (m_ZoomTransform == null)
                return;

            var pos = m_ZoomTransform.localPosition;

            if (m_Scale < -m_maxZoomDistance)
            {
                m_Scale = -m_maxZoomDistance;
            }

            if (m_Scale > -m_minZoomDistance)
            {
                m_Scale = -m_minZoomDistance;
            }

            pos.z = m_Scale;
            m_ZoomTransform.localPosition = pos;
        }
    }

    /// <summary>
    /// Subscribes first, so m_battleSystem must be assigned. In network games this camera and all
    /// preset viewpoints are levelled to NetworkCameraY, so every tween between them keeps one
    /// height.
    /// </summary>
    void Awake()
    {
        m_battleSystem.OnPlayerReady += new SimpeEvent(OnPlayerReady);
        m_battleSystem.OnEnemyReady += OnEnemyReady;

        m_battleSystem.OnPlayerMove += ToPlayerBoard;
        m_battleSystem.OnEnemyMove += ToEnemyBoard;
        m_battleSystem.OnWin += new SimpeEvent(FinishBattle);
        m_battleSystem.OnLoose += new SimpeEvent(FinishBattle);

        if (!m_gameSettings.LocalGame)
        {
            transform.position = new Vector3(transform.position.x, NetworkCameraY, transform.position.z);
            for (int i = 0; i < m_playerShootCam.Length; i++)
            {
                m_playerShootCam[i].transform.position = new Vector3(m_playerShootCam[i].transform.position.x, NetworkCameraY, m_playerShootCam[i].transform.position.z);
            }

            for (int i = 0; i < m_EnemyShootCam.Length; i++)
            {
                m_EnemyShootCam[i].transform.position = new Vector3(m_EnemyShootCam[i].transform.position.x, NetworkCameraY, m_EnemyShootCam[i].transform.position.z);
            }

            m_playerTurnPos.transform.position = new Vector3(m_playerTurnPos.transform.position.x, NetworkCameraY, m_playerTurnPos.transform.position.z);
        }

        m_battleSystem.OnPlayerStateChange += new StateEvent(PlayerStatrChanged);
    }

    /// <summary>
    /// Unsubscribes again in case the object goes away without a win or loss event.
    /// </summary>
    void OnDestroy()
    {
        FinishBattle();
    }

    /// <summary>
    /// Removing a freshly built delegate works because delegates compare equal by target and
    /// method, so each handler added in Awake is taken out; running this twice removes nothing
    /// more.
    /// </summary>
    private void FinishBattle()
    {
        m_battleSystem.OnPlayerReady -= new SimpeEvent(OnPlayerReady);
        m_battleSystem.OnEnemyReady -= OnEnemyReady;

        m_battleSystem.OnPlayerMove -= ToPlayerBoard;
        m_battleSystem.OnEnemyMove -= ToEnemyBoard;
        m_battleSystem.OnWin -= new SimpeEvent(FinishBattle);
        m_battleSystem.OnLoose -= new SimpeEvent(FinishBattle);

        m_battleSystem.OnPlayerStateChange -= new StateEvent(PlayerStatrChanged);
    }

    /// <summary>
    /// Pose snapshots packed as x=XAngle, y=YAngle, z=ZAngle, w=Scale: the pose to return to, the
    /// pose being flown to, and the pose at the start of the flight.
    /// </summary>
    Vector4 m_lastParameters = new Vector4();
    Vector4 m_targetParameters = new Vector4();
    Vector4 m_currentParameters = new Vector4();

    /// <summary>
    /// Makes the first ToPlayerBoard aim at m_playerTurnPos; later calls restore m_lastParameters
    /// instead.
    /// </summary>
    bool m_firstPlayerShoot = true;
    private bool _isEnemyReady;

    /// <summary>
    /// Acts only in network games while the enemy has not reported ready: it records the current
    /// pose and position, aims at the enemy viewpoint nearest in Z, and tweens there for one second
    /// without calling CameraReady.
    /// </summary>
    void OnPlayerReady()
    {
        if (m_gameSettings.LocalGame)
            return;

        if (!_isEnemyReady)
        {
            m_currentParameters.x = XAngle;
            m_currentParameters.y = YAngle;
            m_currentParameters.z = ZAngle;
            m_currentParameters.w = Scale;

            m_currentPosition = transform.position;

            var cam = FindBetterCam(m_EnemyShootCam);

            m_targetParameters.x = cam.XAngle;
            m_targetParameters.y = cam.YAngle;

            // The target Z is taken one turn up when it is more than 180 degrees away, so current
            // 350 and viewpoint 10 give a target of 370, only 20 degrees on.
            if (Mathf.Abs(cam.ZAngle - ZAngle) > 180)
            {
                m_targetParameters.z = cam.ZAngle + 360;
            }
            else
            {
                m_targetParameters.z = cam.ZAngle;
            }

            m_targetParameters.w = cam.Scale;
            m_targetPosition = cam.transform.position;

            m_flyTyme = m_gameSettings.FlyTimeToAnimationPos + 1.5f;

            transform.DOMove(m_targetPosition, 1).SetEase(Ease.InOutSine);
        }
    }

    void OnEnemyReady()
    {
        _isEnemyReady = true;
    }

    void ToPlayerBoard()
    {
        // DOKill(true) completes any running tween, so the snapshot below starts from that tween's
        // end position rather than from mid-flight.
        transform.DOKill(true);

        m_currentPosition = transform.position;
        m_currentParameters.x = XAngle;
        m_currentParameters.y = YAngle;
        m_currentParameters.z = ZAngle;
        m_currentParameters.w = Scale;

        m_flyTyme = m_gameSettings.FlyTimeToAnimationPos;
        m_targetPosition = m_playerTurnPos.transform.position;

        // The first turn aims at the m_playerTurnPos preset; afterwards it restores the pose that
        // SaveLastParameters stored when the player last moved to a shoot view.
        if (m_firstPlayerShoot)
        {
            m_firstPlayerShoot = false;

            m_targetParameters.x = m_playerTurnPos.XAngle;
            m_targetParameters.y = m_playerTurnPos.YAngle;

            if (Mathf.Abs(m_playerTurnPos.ZAngle - ZAngle) > 180)
            {
                m_targetParameters.z = m_playerTurnPos.ZAngle + 360;
            }
            else
            {
                m_targetParameters.z = m_playerTurnPos.ZAngle;
            }

            m_targetParameters.w = m_playerTurnPos.Scale;
        }
        else
        {
            m_targetParameters.x = m_lastParameters.x;
            m_targetParameters.y = m_lastParameters.y;
            if (Mathf.Abs(m_lastParameters.z - ZAngle) > 180)
            {
                m_targetParameters.z = m_lastParameters.z + 360;
            }
            else
            {
                m_targetParameters.z = m_lastParameters.z;
            }

            m_targetParameters.w = m_lastParameters.w;
        }

        WaitForMove(m_targetPosition, m_flyTyme);
    }

    /// <summary>
    /// Targets like OnPlayerReady but goes through WaitForMove, so CameraReady fires, and uses a
    /// flight time 1.5 s longer than FlyTimeToAnimationPos.
    /// </summary>
    void ToEnemyBoard()
    {
        transform.DOKill(true);

        m_currentParameters.x = XAngle;
        m_currentParameters.y = YAngle;
        m_currentParameters.z = ZAngle;
        m_currentParameters.w = Scale;

        m_currentPosition = transform.position;

        var cam = FindBetterCam(m_EnemyShootCam);

        m_targetParameters.x = cam.XAngle;
        m_targetParameters.y = cam.YAngle;

        if (Mathf.Abs(cam.ZAngle - ZAngle) > 180)
        {
            m_targetParameters.z = cam.ZAngle + 360;
        }
        else
        {
            m_targetParameters.z = cam.ZAngle;
        }

        m_targetParameters.w = cam.Scale;
        m_targetPosition = cam.transform.position;
        m_flyTyme = m_gameSettings.FlyTimeToAnimationPos + 1.5f;

        WaitForMove(m_targetPosition, m_flyTyme);
    }

    /// <summary>
    /// Picks the viewpoint with the smallest circular Z distance: a raw gap over 180 is folded, so
    /// 10 against 350 counts as 20. Ties keep the earlier entry, and an empty array yields null.
    /// </summary>
    BattleCamera FindBetterCam(BattleCamera[] CamVariants)
    {
        float minAngle = 360;
        BattleCamera result = null;

        foreach (BattleCamera camVariant in CamVariants)
        {
            float angleDist = Mathf.Abs(camVariant.ZAngle - ZAngle);

            if (angleDist > 180)
                angleDist = 360 - angleDist;

            if (angleDist < minAngle)
            {
                result = camVariant;
                minAngle = angleDist;
            }
        }

        return result;
    }

    /// <summary>
    /// Only the x coordinate is compared: within 0.2 of the target, e.g. x 5.0 against 5.1, the
    /// camera counts as arrived and CameraReady fires at once; otherwise CameraReady fires when the
    /// InOutSine tween completes.
    /// </summary>
    void WaitForMove(Vector3 targetPos, float flyTime)
    {
        if (Mathf.Abs(targetPos.x - transform.position.x) < 0.2f)
        {
            m_battleSystem.CameraReady();
        }
        else
        {
            transform.DOMove(targetPos, flyTime).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                m_battleSystem.CameraReady();
            });
        }
    }

    /// <summary>
    /// SmoothDamp velocity carried from one step to the next.
    /// </summary>
    Vector3 m_velocity = Vector3.one;

    /// <summary>
    /// Counts m_flyTyme down each fixed step and damps toward m_targetPosition only once the
    /// remainder falls under FlyTimeToAnimationPos, so with the 1.5 s padding the movement starts
    /// after 1.5 s.
    /// </summary>
    void FixedUpdate2()
    {
        if (m_flyTyme > 0)
        {
            m_flyTyme -= Time.fixedDeltaTime;
            if (m_flyTyme < m_gameSettings.FlyTimeToAnimationPos)
            {
                transform.position = Vector3.SmoothDamp(m_currentPosition, m_targetPosition, ref m_velocity, 0.1f, 100, Time.fixedDeltaTime);
            }
        }
    }

    /// <summary>
    /// Stores the present pose so ToPlayerBoard can later come back to it.
    /// </summary>
    void SaveLastParameters()
    {
        m_lastParameters.x = XAngle;
        m_lastParameters.y = YAngle;
        m_lastParameters.z = ZAngle;
        m_lastParameters.w = Scale;
    }

    /// <summary>
    /// On the player's turn the pose is saved before flying to the nearest player viewpoint, which
    /// lets the next ToPlayerBoard return to it; on the enemy's turn the enemy viewpoints are used
    /// and nothing is saved.
    /// </summary>
    void ToShootAnimPos(bool playerTurn)
    {
        m_flyTyme = m_gameSettings.FlyTimeToAnimationPos;

        m_currentPosition = transform.position;
        m_currentParameters.x = XAngle;
        m_currentParameters.y = YAngle;
        m_currentParameters.z = ZAngle;
        m_currentParameters.w = Scale;

        BattleCamera cam = null;

        if (playerTurn)
        {
            cam = FindBetterCam(m_playerShootCam);
            SaveLastParameters();
        }
        else
        {
            cam = FindBetterCam(m_EnemyShootCam);
        }

        m_targetParameters.x = cam.XAngle;
        m_targetParameters.y = cam.YAngle;

        if (Mathf.Abs(cam.ZAngle - ZAngle) > 180)
        {
            m_targetParameters.z = cam.ZAngle + 360;
        }
        else
        {
            m_targetParameters.z = cam.ZAngle;
        }

        m_targetParameters.w = cam.Scale;
        m_targetPosition = cam.transform.position;

        WaitForMove(m_targetPosition, m_flyTyme);
    }

    /// <summary>
    /// Exchanges the saved pose with the target pose and the start position with the target
    /// position, and resets the flight time to FlyTimeToAnimationPos.
    /// </summary>
    void ToLastPos()
    {
        var tempLast = (Vector3)m_lastParameters;
        m_lastParameters = m_targetParameters;
        m_targetParameters = (Vector4)tempLast;

        m_flyTyme = m_gameSettings.FlyTimeToAnimationPos;

        var tempTarget = m_currentPosition;
        m_currentPosition = m_targetPosition;
        m_targetPosition = tempTarget;
    }

    /// <summary>
    /// MOVE_TO_ENEMY_SHOOT_ANIMATION_POS leaves the camera where it is and reports ready at once;
    /// states not listed are ignored.
    /// </summary>
    void PlayerStatrChanged(BATTLE_CONTROLLER_STATE state)
    {
        switch (state)
        {
            case BATTLE_CONTROLLER_STATE.MOVE_TO_SHOOT_POS:
                ToPlayerBoard();
                break;
            case BATTLE_CONTROLLER_STATE.MOVE_TO_PLAYER_SHOOT_ANIMATION_POS:
                ToShootAnimPos(true);
                break;
            case BATTLE_CONTROLLER_STATE.MOVE_TO_ENEMY_SHOOT_ANIMATION_POS:
                m_battleSystem.CameraReady();
                break;
            case BATTLE_CONTROLLER_STATE.MOVE_TO_WATCH_ENEMY_MOVE_POS:
                ToShootAnimPos(false);
                break;
        }
    }
}
