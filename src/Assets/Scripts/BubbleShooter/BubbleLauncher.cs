/*
 * Aims and fires the active bubble from a queue, driven by mouse or touch input read in
 * LateUpdate. While the pointer is held, GetTrajectory traces a bouncing path with circle casts;
 * the path is stored in the shared trajectory array and an edited copy is drawn on the aim line.
 * On release the bubble is dequeued and a coroutine moves it along waypoints, raising
 * BubbleThrownEvent at launch and BubbleLandedEvent on arrival. board and bubbleQueue are read
 * without null checks, so Init (or the setters) must run before the first LateUpdate. Subclasses
 * hook in through the virtual methods.
 */
namespace QuameVio.BubbleShooter
{

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    public class BubbleLauncher : MonoBehaviour
    {
        public enum LaunchMode
        {
            followTrajectory,
            computeOnUpdate
        }

        /// <summary>
        /// In basic mode LateUpdate trims the drawn line to three points and adjusts the segment
        /// after the first bounce; infinite draws every traced point.
        /// </summary>
        public enum AimLineMode
        {
            basic,infinite
        }

        public LaunchMode launchMode = LaunchMode.followTrajectory;

        [SerializeField]
        private AimLineMode m_aimLineMode = AimLineMode.basic;
        /// <summary>
        /// Only this setter updates aimLine.isNormal, so a value set on the serialized field in the
        /// inspector is not pushed to the aim line until the property is assigned.
        /// </summary>
        public AimLineMode aimLineMode
        {
            get { 
                return m_aimLineMode; 
            }
            set {
                m_aimLineMode = value; 
                aimLine.isNormal = (m_aimLineMode == AimLineMode.basic);
            }
        }

        /// <summary>
        /// Caps the per-frame time step used for bubble movement, so a long frame slows the bubble
        /// instead of making it jump: at speed 10 and a 0.1 s frame the bubble moves 0.33 units,
        /// not 1.0.
        /// </summary>
        private const float LAG_COMPENSATION = 0.033f;

        [SerializeField]
        private AimLine aimLine;
        /// <summary>
        /// Distance the drawn line's first point is pushed along the aim direction, so the line
        /// starts away from the bubble's centre.
        /// </summary>
        public float aimLineOffset = 0.8f;
        /// <summary>
        /// Fraction of the cell radius used for the thinner probe cast in GetTrajectory; with 0.4
        /// and a cell radius of 0.5 the probe radius is 0.2.
        /// </summary>
        public float smallBubbleRadiusFactor = 0.4f;
        public AudioClip bubbleFireSfx;

        /// <summary>
        /// Last traced path, with the start point first. An empty array means no valid aim; two or
        /// more points make isAiming true and let a release fire.
        /// </summary>
        private Vector2[] trajectory;

        /// <summary>
        /// True while ShootBubbleCoroutine runs; it blocks both new shots and aiming.
        /// </summary>
        private bool shooting;

        /// <summary>
        /// Throttle counter: a trajectory is recomputed only when it exceeds 1 after the increment
        /// in LateUpdate, so resetting it to 0 skips one frame and -1 skips two.
        /// </summary>
        private int frameForShooting = 0;

        public event Action<IBubble> BubbleThrownEvent;
        public event Action<IBubble> BubbleLandedEvent;

        public Board board { get; set; }
        public BubbleQueue bubbleQueue { get; set; }

        /// <summary>
        /// Unsigned angle in degrees (0 to 180) between +x and the first segment; 90 when there is
        /// no path.
        /// </summary>
        public float angle {
            get {
                if (trajectory == null || trajectory.Length < 2) {
                    return 90;
                }

                float angle = Vector2.Angle(Vector2.right, (trajectory[1] - trajectory[0]).normalized);
                return angle;
            }
        }

        public float shootingSpeed { get; set; }
        public bool shootingEnabled { get; set; }
        public bool shootingLocked { get; set; }
        public bool isAiming { get { return trajectory != null && trajectory.Length >= 2; } }
        

        public IBubble lastBubbleShot { get; private set; }

        [SerializeField]
        GameObject m_flyToReticlePrefab;

        protected SuperAimLine m_activeSuperAimLine;

        /// <summary>
        /// Setting a new value first clears and destroys the previous component, then links the new
        /// one to the board; assigning null only removes the old one.
        /// </summary>
        public SuperAimLine ActiveSuperAimLine
        {
            get { 
                return m_activeSuperAimLine; 
            }
            protected set {
                if (m_activeSuperAimLine != null) {
                    m_activeSuperAimLine.ClearAimLine();
                    Destroy(m_activeSuperAimLine);
                    m_activeSuperAimLine = null;
                }
                if (value != null) {
                    m_activeSuperAimLine = value;
                    m_activeSuperAimLine.LinkClasses(board);
                }
            }
        }



        /// <summary>
        /// Clears both the regular aim line and any active super aim line.
        /// </summary>
        public void ClearAimLine()
        {
            aimLine.Clear();
            if (ActiveSuperAimLine != null) {
                ActiveSuperAimLine.ClearAimLine();
            }
        }

        /// <summary>
        /// Hooks for subclasses: the thrown start runs in Shoot before the coroutine starts, the
        /// end runs only when a landing bubble arrives, and the waypoint hook runs once per segment
        /// with its normalized direction.
        /// </summary>
        protected virtual void BubbleThrownStart() { }
        protected virtual void BubbleThrownEnded() { }
        protected virtual void BubbleWaypointStarted(Vector2 direction) { }

        /// <summary>
        /// The empty trajectory means the launcher starts with no aim.
        /// </summary>
        public void Init(Board board, BubbleQueue bubbleQueue)
        {
            this.board = board;
            this.bubbleQueue = bubbleQueue;
            this.trajectory = new Vector2[0];
        }

        /// <summary>
        /// Removes the aim line and reticle so nothing stays drawn while the launcher is disabled.
        /// </summary>
        void OnDisable()
        {
            ClearAimLine();
            CleanUpFlyToReticle();
        }



        /// <summary>
        /// Returns false and does nothing while a shot is in flight. StartCoroutine runs the
        /// coroutine up to its first yield, so shooting is already true when this returns. With
        /// fewer than two waypoints the coroutine finishes inside that call, so landing is raised
        /// before BubbleThrownEvent.
        /// </summary>
        private bool Shoot(IBubble bubble, Vector2[] waypoints, float speed)
        {
            if (!this.shooting)
            {
                BubbleThrownStart();
                QuameVio.Emoji.FTUEManager.instance.BubbleFired();
                this.StartCoroutine(this.ShootBubbleCoroutine(bubble, waypoints, speed));
                if(bubbleFireSfx) {
                    AudioManager.instance.PlaySoundEffect(bubbleFireSfx);
                }
                this.lastBubbleShot = bubble;
                if (this.BubbleThrownEvent != null)
                {
                    this.BubbleThrownEvent(bubble);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waypoint 0 is treated as the start; the bubble moves from its actual position toward
        /// each later waypoint. The direction is computed once per segment, and each frame's step
        /// is speed times min(0.033, deltaTime).
        /// </summary>
        private IEnumerator ShootBubbleCoroutine(IBubble bubble, Vector2[] waypoints, float speed)
        {
            this.shooting = true;

            Transform bubbleTransform = bubble.gameObject.transform;
            IDontLandOnBoard dontLandOnBoard = bubble as IDontLandOnBoard;

            for (int i = 1; i < waypoints.Length; i++)
            {
                Vector2 currentWaypoint = waypoints[i];
                Vector2 direction = (currentWaypoint - (Vector2)bubbleTransform.position).normalized;

                BubbleWaypointStarted(direction);

                bool reachedWaypoint = false;

                // For IDontLandOnBoard bubbles the movement stops as soon as isDone is true. The
                // for loop still visits the remaining waypoints and calls BubbleWaypointStarted
                // for each, but without moving.
                while (!reachedWaypoint && ((dontLandOnBoard == null) || (!dontLandOnBoard.isDone)))
                {
                    float distance = ((Vector2)bubbleTransform.position - currentWaypoint).magnitude;
                    Vector2 moveDelta = direction * speed * Mathf.Min(LAG_COMPENSATION, Time.deltaTime);

                    // The final step is clamped to the remaining distance so the bubble stops
                    // exactly on the waypoint: with 0.2 left and a 0.33 step it moves 0.2 and the
                    // segment ends.
                    if (moveDelta.magnitude > distance)
                    {
                        moveDelta = Vector2.ClampMagnitude(moveDelta, distance);
                        reachedWaypoint = true;
                    }

                    bubbleTransform.position += (Vector3)moveDelta;

                    yield return null;
                }
            }

            // Bubbles that do not land on the board never raise BubbleLandedEvent or
            // BubbleThrownEnded here.
            if (dontLandOnBoard == null)
            {
                this.OnBubbleLanded(bubble);
            }

            this.shooting = false;
        }

        private void OnBubbleLanded(IBubble bubble)
        {
            BubbleThrownEnded();

            if (this.BubbleLandedEvent != null)
            {
                this.BubbleLandedEvent(bubble);
            }
        }

        /// <summary>
        /// The default accepts every point; an override that returns false cancels aiming and
        /// firing for that frame, just as a blocked state does.
        /// </summary>
        protected virtual bool IsLocationLegal(Vector3 touchLocation, Vector3 screenTouchLocation)
        {
            return true;
        }

        protected virtual void LateUpdate()
        {
            #region pointer over gameobject
            // A pointer over an EventSystem object drops the path, so releasing over UI never
            // fires.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerId)) {
                this.trajectory = new Vector2[0];
                this.ClearAimLine();
                CleanUpFlyToReticle();
                return;//do not perform shooting action
            }
            #endregion pointer over gameobject

            // Any blocking state empties the trajectory, so a release during it fires nothing and
            // aiming restarts from scratch afterwards.
            if (this.shooting
                || bubbleQueue.isAnimating
                || bubbleQueue.activeBubble == null
                || !this.shootingEnabled
                || this.shootingLocked)
            {
                this.trajectory = new Vector2[0];
                this.ClearAimLine();
                CleanUpFlyToReticle();
                return;
            }

            Vector3 touchLocation = Vector3.zero;

            bool initiateShooting = false;
            bool tracking = false;
            Vector3 screenTouchLocation = Vector3.zero;

            // Without a main camera, tracking and initiateShooting stay false and touchLocation
            // stays zero.
            if (Camera.main)
            {
                // The mouse takes priority over touch when present: tracking holds while the left
                // button is down, and firing happens on the frame it is released.
                if (Input.mousePresent)
                {
                    screenTouchLocation = Input.mousePosition;
                    touchLocation = Camera.main.ScreenToWorldPoint(screenTouchLocation);
                    tracking = Input.GetMouseButton(0);
                    initiateShooting = Input.GetMouseButtonUp(0);
                }
                else if (Input.touchCount > 0)
                {
                    // Only the first touch is read, and a cancelled touch counts as a release, so
                    // it fires too.
                    Touch touch = Input.GetTouch(0);
                    screenTouchLocation = touch.position;
                    touchLocation = Camera.main.ScreenToWorldPoint(screenTouchLocation);
                    tracking = (Input.touchCount > 0)
                        && (touch.phase != TouchPhase.Ended)
                        && (touch.phase != TouchPhase.Canceled);
                    initiateShooting = (Input.touchCount > 0)
                        && ((touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled));
                }
                else
                {
                    tracking = false;
                    initiateShooting = false;
                }
            }

            bool flyToTouchLocation = false;
            // This runs even when there is no input, with touchLocation at zero, so an override
            // sees every frame.
            if (!IsLocationLegal(touchLocation, screenTouchLocation))
            {
                tracking = false;
                initiateShooting = false;
                this.trajectory = new Vector2[0];
                this.ClearAimLine();
                CleanUpFlyToReticle();
                return;
            }

            frameForShooting++;
            // Track and show trajectory
            if (tracking && frameForShooting > 1)
            {
                // Recomputes only when there is no current path or the pointer moved: a squared
                // screen distance over 0.1 means a move of more than about 0.32 pixels.
                if (!isAiming || (lastScreenTouchPoint - screenTouchLocation).sqrMagnitude > 0.1f) {
                    if(!QualitySettingsService.IsAwesomeDevice) {
                        frameForShooting = 0;
                        if(QualitySettingsService.IsLowEndDevice) {
                            frameForShooting = -1;//sometimes does not compute trajectory if this is 0.
                        }
                    }
                    List<Vector2> points;

                    IBubble activeBubble = bubbleQueue.activeBubble;
                    flyToTouchLocation = activeBubble as IFlyToTouchLocation != null;
                    // Bubbles are not ignored here, so the traced path stops at the first bubble
                    // or board collider it hits.
                    bool hasTrajectory = this.GetTrajectory(bubbleQueue.activeBubble.gameObject.transform.position,
                                                                            touchLocation - bubbleQueue.activeBubble.gameObject.transform.position,
                                                                            false,
                                                                            out points);
                    // The raw points are copied into trajectory before the edits below, so the
                    // path that is fired keeps the true start and end points, not the offsets
                    // added for drawing.
                    this.trajectory = points.ToArray();
                    aimLine.SetColorMask(bubbleQueue.activeBubble.bubbleColorMask);

                    if (hasTrajectory)
                    { 
                        // For fly-to bubbles the straight line set here is cleared again by
                        // ClearAimLine, so only the reticle at the touch point remains visible.
                        if(flyToTouchLocation) {
                            points = new List<Vector2>();
                            points.Add(activeBubble.gameObject.transform.position);
                            points.Add(touchLocation);
                            aimLine.SetWorldSpacePoints(points.ToArray());
                            PlaceFlyToReticle(touchLocation);
                            ClearAimLine();
                        } else {
                        //ensure bell of bubble sits outside aim target circle, and nudge 
                        {
                            // The first drawn point moves aimLineOffset along the first segment.
                            // The last point is pushed one cell radius further along the final
                            // segment.
                            Vector2 aimDirection = (points[1] - points[0]).normalized;
                            points[0] = points[0] + aimDirection * aimLineOffset;
                            points[points.Count - 1] = points[points.Count - 1] + (points[points.Count - 1] - points[points.Count - 2]).normalized * board.cellRadius;

                            // Basic mode keeps only start, first bounce and the next point. A
                            // segment after the bounce that is longer than 1 unit is set to
                            // exactly 1.3 units, so 1.2 becomes 1.3 and 5.0 becomes 1.3; segments
                            // of 1 unit or less are kept.
                            if(points.Count >= 3 && aimLineMode == AimLineMode.basic) {

                                if (points.Count > 3) {
                                    points.RemoveRange(3, points.Count - 3);
                                }

                                float limitMagnitude = 1.3f;
                                if ((points[2] - points[1]).magnitude > 1f)
                                    points[2] = points[1] + (points[2] - points[1]).normalized * limitMagnitude;
                            }
                        }
                        aimLine.SetWorldSpacePoints(points.ToArray());
                        
                        if (ActiveSuperAimLine != null) {
                            ActiveSuperAimLine.AimLineDrawPath(points);
                        }
                        }
                    }
                    else
                    {
                        // With no valid path everything is cleared, so a release in this state
                        // fires nothing.
                        this.trajectory = new Vector2[0];
                        this.ClearAimLine();
                        CleanUpFlyToReticle();
                    }
                    // Updated only after a recompute, so slow drags accumulate until they pass the
                    // movement threshold.
                    lastScreenTouchPoint = screenTouchLocation;
                }
            }
            // End trajectory and shoot
            if (initiateShooting)
            {
                // A release fires only if the last traced path has at least two points; either way
                // the aim is cleared below.
                if (trajectory.Length >= 2)
                {
                    IBubble activeBubble = bubbleQueue.Dequeue();
                    IDontLandOnBoard dontLandOnBoard = activeBubble as IDontLandOnBoard;
                    flyToTouchLocation = activeBubble as IFlyToTouchLocation != null;
                    // Fly-to bubbles ignore the traced path and take a straight two-point route to
                    // the touch point. EndPosition keeps the bubble's own z.
                    if (flyToTouchLocation)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.Add(activeBubble.gameObject.transform.position);
                        points.Add(touchLocation);
                        (activeBubble as IFlyToTouchLocation).EndPosition = new Vector3(points[points.Count - 1].x, points[points.Count - 1].y, activeBubble.gameObject.transform.position.z);
                        Shoot(activeBubble, points.ToArray(), shootingSpeed);
                    }
                    else
                    {
                        // Normal bubbles follow the stored trajectory, which ends where
                        // GetTrajectory found the board.
                        if (dontLandOnBoard == null)
                        {
                            this.Shoot(activeBubble, this.trajectory, this.shootingSpeed);
                        }
                        else
                        {
                            // Non-landing bubbles use the gene super aim line's last path when one
                            // is active. Otherwise the path is retraced with bubbles ignored, so
                            // only board and guide colliders stop it, and a straight line to the
                            // touch point is used if that trace fails.
                            var geneSuperAimLine = ActiveSuperAimLine as GeneSuperAimLine;
                            if (geneSuperAimLine != null)
                            {
                                var superAimTrajectoryList = geneSuperAimLine.GetLastTrajectory(); 
                                var superAimTrajectory = superAimTrajectoryList.ToArray(); 
                                this.Shoot(activeBubble, superAimTrajectory, this.shootingSpeed);
                            }
                            else
                            {                                
                                List<Vector2> basicBubbleTrajectory;
                                var hasTrajectory = this.GetTrajectory(
                                    activeBubble.gameObject.transform.position,
                                    touchLocation - activeBubble.gameObject.transform.position,
                                    dontLandOnBoard != null,out basicBubbleTrajectory
                                );
                                if (!hasTrajectory) { 
                                    basicBubbleTrajectory = new List<Vector2>(); 
                                    basicBubbleTrajectory.Add(activeBubble.gameObject.transform.position);
                                    basicBubbleTrajectory.Add(touchLocation); 
                                }
                                this.Shoot(activeBubble, basicBubbleTrajectory.ToArray(), this.shootingSpeed);
                            }
                        }
                    }
                }

                // Runs after every release, fired or not, so each shot needs a fresh aim.
                this.trajectory = new Vector2[0];
                this.ClearAimLine();
                CleanUpFlyToReticle();
            }
        }

        /// <summary>
        /// Traces a path that bounces between guide colliders until it meets the board or a bubble,
        /// returning false when no usable path exists. Aims within 25 degrees of either horizontal
        /// are rejected: a direction of (1, 0.3) is about 16.7 degrees and fails, while (0.5, 1) is
        /// about 63.4 degrees and passes.
        /// </summary>
        protected virtual bool GetTrajectory(Vector2 initialPoint, Vector2 direction, bool ignoreBubbles, out List<Vector2> points)
        {
            points = new List<Vector2>();

            float allowedAngle = 25f;
            float directionAngle = Vector2.Angle(Vector2.right, direction);
            if (directionAngle < allowedAngle || (180 - directionAngle) < allowedAngle)
            {
                return false;
            }

            

            Vector2 currentPoint = initialPoint;
            points.Add(currentPoint);

            direction = direction.normalized;

            float bubbleRadius = board.cellRadius;
            float smallBubbleRadius = bubbleRadius * this.smallBubbleRadiusFactor;

            int numInfinityLoopSteps = 0;
            int maxInfinityLoopIterations = 10;

            int bubbleLayer = 8;
            int boardLayer = 12;
            int guideLayer = 11;
            int layerMask;
            // Layers are used as the variable names give them; ignoreBubbles drops the bubble
            // layer from the mask.
            if (ignoreBubbles)
            {
                layerMask = (1 << boardLayer) | (1 << guideLayer);
            }
            else
            {
                layerMask = (1 << boardLayer) | (1 << guideLayer) | (1 << bubbleLayer);
            }

            bool reachedBoard = false;
            while (!reachedBoard)
            {
                Vector2 nextPoint = Vector3.zero;

                // The cast starts 0.1 units ahead of the current point so it does not hit the
                // collider it just bounced off. centroid is the cast circle's centre at contact.
                RaycastHit2D bubbleHit = Physics2D.CircleCast(currentPoint + direction * 0.1f, bubbleRadius, direction, Mathf.Infinity, layerMask);
                if (bubbleHit.collider)
                {
                    nextPoint = bubbleHit.centroid;
                    if (bubbleHit.collider.gameObject.layer == guideLayer)
                    {
                        // We reached a wall, points already contain reflect point
                    }
                    else
                    {
                        // A thinner probe checks whether a wall is reached before the bubble or
                        // board found by the full-width cast. If it is, the wall contact is found
                        // with a full-width cast against guides only; if that misses, nextPoint
                        // stays zero.
                        RaycastHit2D checkHit = Physics2D.CircleCast(currentPoint, smallBubbleRadius, direction, Mathf.Infinity, layerMask);
                        if (checkHit.collider.gameObject.layer == guideLayer)
                        {
                            // Edge case: small collider already hit wall
                            RaycastHit2D nextHit = Physics2D.CircleCast(currentPoint + direction * 0.1f, bubbleRadius, direction, Mathf.Infinity, 1 << guideLayer);
                            if (nextHit.collider)
                            {
                                nextPoint = nextHit.centroid;
                            }
                        }
                        else
                        {
                            // We reached the board
                            nextPoint = checkHit.centroid + smallBubbleRadius * direction - direction * bubbleRadius;
                            reachedBoard = true;
                            // A landing point below the current point is not added, so the path
                            // ends at the last bounce.
                            if (nextPoint.y < currentPoint.y)
                            {
                                // Moving downwards, give it one last shot and break of the loop
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // No more bubbles, abort
                    return false;
                }

                points.Add(nextPoint);
                // Mirrors the horizontal direction, as for a vertical wall bounce, before the next
                // cast.
                direction = new Vector2(-direction.x, direction.y);
                currentPoint = points[points.Count - 1];

                // Each pass adds one point. The tenth pass returns false even if it reached the
                // board, so at most nine segments are returned.
                if (++numInfinityLoopSteps == maxInfinityLoopIterations)
                {
                    Debug.LogWarning("Going On Infinite Loop. Breaking the loop.");
                    return false;
                }
            }

            // A downward landing straight after the start leaves only the initial point, which is
            // rejected here.
            if (points.Count < 2)
            {
                points.Clear();
                return false;
            }

            return true;
        }

        private int fingerId;
        private Vector3 lastScreenTouchPoint = Vector3.zero;

        private GameObject m_flyToReticleInstance;

        protected void CleanUpFlyToReticle()
        {
            if (m_flyToReticleInstance != null)
            {
                Destroy(m_flyToReticleInstance);
                m_flyToReticleInstance = null;
            }
        }
        /// <summary>
        /// Creates the reticle once and then only moves it. Its sorting order is one more than
        /// rowCount times colCount, on the "Board" sorting layer; missing SortingOrder and
        /// SetSortingLayer components are added.
        /// </summary>
        protected void PlaceFlyToReticle(Vector3 location)
        {
            if (m_flyToReticleInstance == null)
            {
                m_flyToReticleInstance = (GameObject)Instantiate(m_flyToReticlePrefab);
                m_flyToReticleInstance.transform.rotation = Quaternion.identity;
                m_flyToReticleInstance.transform.localScale = Vector3.one;

                SortingOrder so = m_flyToReticleInstance.GetComponent<SortingOrder>();
                if (!so) {
                    so = m_flyToReticleInstance.AddComponent<SortingOrder>();
                }
                so.sortingOrder = 1 + board.rowCount * board.colCount;

                SetSortingLayer ssl = m_flyToReticleInstance.GetComponent<SetSortingLayer>();
                if (!ssl) {
                    ssl = m_flyToReticleInstance.AddComponent<SetSortingLayer>();
                }
                ssl.sortingLayer = "Board";
            }
            m_flyToReticleInstance.transform.position = location;
        }
    }
}
