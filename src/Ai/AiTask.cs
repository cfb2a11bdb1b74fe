/*
 * AI pilots run through a scheduler, tasks and actions. AiScheduler.Think picks a task by visiting
 * the flight group's orders until one yields a task, and keeps that task until it reports
 * Completed. AiScheduler.Act then calls the task's Decide, which fills its action set, and then
 * its Act, which calls Perform on every action in the set. Each action is a per-tick step that
 * steers, throttles, shoots or reconfigures the ship through Task.Self. An action sets Completed
 * when its goal is reached or its time runs out.
 */
using System.Linq;
using Mission;
using UnityEngine;

namespace Ai {
    /// <summary>
    /// Self and Scheduler are read through Task, so an action needs the task passed to its
    /// constructor before Perform runs.
    /// </summary>
    public abstract class AiAction {
        public enum ActionCategory {Movement, Shooting, Speeding, Turning, Config}
        public AiTask Task {get; set;}
        public string Name { get { return GetType ().Name; } }
        public SpaceshipControl Self { get { return Task.Self; } }
        public AiScheduler Scheduler { get { return Task.scheduler; } }
        public bool Completed { get; set; }
        public int Priority { get; set; }

        public abstract ActionCategory Category { get; }
        public abstract void Perform();

        protected AiAction (AiTask task) {
            Task = task;
        }
    }

    

    public class AimAtDirectionAction : AiAction {
        protected Vector3 targetDirection;
        protected float deviation;
        public float acceptableMargin = 0.05f;
        public AimAtDirectionAction (AiTask task, Vector3 targetDirection) : base(task) {
            this.targetDirection = targetDirection.normalized;
        }

        public float CurrentDeviation { get { return deviation; } }
        
        public override ActionCategory Category {get { return ActionCategory.Turning; }}

        /// <summary>
        /// Deviation is 1 minus the dot product of forward and target direction. For unit vectors
        /// it is 0 when aligned, 1 at a right angle and 2 when opposite.
        /// </summary>
        public override void Perform() {
            Debug.DrawLine (Self.Position, Self.Position + targetDirection * 100f);
            deviation = 1f - Vector3.Dot (Self.Forward, targetDirection);
            if (deviation <= acceptableMargin) {
                Completed = true;
                return;
            }
            // Full torque is applied beyond three margins; below that, torque scales with
            // deviation. For example, with a margin of 0.05 and a deviation of 0.1, adjustment is
            // about 0.67.
            var adjustment = (deviation > (3 * acceptableMargin) ? 1f : deviation / (3 * acceptableMargin));
            // The cross product is an axis perpendicular to both directions, and torque about it
            // turns the nose toward the target.
            var toApply = Vector3.Cross (Self.Forward, targetDirection).normalized;
            
            // it is possible they are contrary so that the cross product is zero
            if (toApply == Vector3.zero) {
                // The aligned case has already returned, so a zero axis here means the directions
                // are opposite, and any perpendicular axis works; the ship's right axis is used.
                toApply = Self.Right;
            }
            
            Self.AddTorque (toApply * adjustment);
            
            return;
        }
    }
    
    /// <summary>
    /// Turns the nose directly away from the target and recomputes that direction every tick. A
    /// margin of 0.1 accepts about 26 degrees of error.
    /// </summary>
    public class LookAwayFromTargetAction : AimAtDirectionAction {
        public SpaceshipControl target;
        public LookAwayFromTargetAction (AiTask task, SpaceshipControl target) : 
            base(task, (target.Position - task.Self.Position).normalized) {
            this.target = target;
            acceptableMargin = 0.1f;
        }

        public override void Perform () {
            // A missing or destroyed target ends the action at once instead of steering toward a
            // stale position.
            if (target == null || target.Destroyed) {
                Completed = true;
                return;
            }
            
            targetDirection = (Self.Position - target.Position).normalized;
            base.Perform ();
        }
    }
    
    /// <summary>
    /// A margin of 0.02 accepts about 11.5 degrees of error before the action completes.
    /// </summary>
    public class LookAtTargetAction : AimAtDirectionAction {
        public SpaceshipControl target;
        public LookAtTargetAction (AiTask task, SpaceshipControl target) : 
            base(task, (target.Position - task.Self.Position).normalized) {
            this.target = target;
            acceptableMargin = 0.02f;
        }

        /// <summary>
        /// Reads the deviation from the most recent Perform. Before any Perform it is 0, so this
        /// reports true.
        /// </summary>
        public bool HasGoodAim { get { return deviation < acceptableMargin; } }

        public override void Perform () {
            if (target == null || target.Destroyed) {
                Completed = true;
                return;
            }
            
            targetDirection = (target.Position - Self.Position).normalized;
            base.Perform ();
        }
    }

    /// <summary>
    /// Points the nose at Self.PredictTargetPosition() rather than at the target's current
    /// position. A margin of 0.0001 is under one degree, so the action keeps applying fine torque:
    /// a deviation of 0.0002 gives an adjustment of 0.0002 / 0.0003, about 0.67.
    /// </summary>
    public class AimAtTargetAction : AimAtDirectionAction {
        public SpaceshipControl target;
        public AimAtTargetAction (AiTask task, SpaceshipControl target) : 
            base(task, (task.Self.Position - target.Position).normalized) {
            this.target = target;
            acceptableMargin = 0.0001f;
        }
        
        public override ActionCategory Category {get { return ActionCategory.Turning; }}
        
        public override void Perform () {
            if (target == null || target.Destroyed) {
                Completed = true;
                return;
            }
            
            Debug.DrawLine (Self.Position, target.Position, Color.red);
            // The direction is recomputed here before every base Perform, so the constructor's
            // initial direction is never used for steering.
            targetDirection = (Self.PredictTargetPosition() - Self.Position).normalized;
            base.Perform ();
        }
    }
    
    /// <summary>
    /// Sets the throttle once and completes in the same call.
    /// </summary>
    class AccelerateAction : AiAction {
        public float throttle;
        public AccelerateAction (AiTask task, float throttle) : base(task) {
            this.throttle = throttle;
        }
        public override ActionCategory Category {get { return ActionCategory.Speeding; }}
        public override void Perform () {
            Self.SetThrottle (throttle);
            Completed = true;
        }
    }
    
    class MatchSpeedAction : AiAction {
        public SpaceshipControl target;
        public MatchSpeedAction (AiTask task, SpaceshipControl target) : base(task) {
            this.target = target;
        }
        public override ActionCategory Category {get { return ActionCategory.Speeding; }}
        public override void Perform () {
            // Completes after one call whether or not the target still exists.
            if (target != null && !target.Destroyed) {
                Self.MatchSpeedWithTarget(target);
            }
            Completed = true;
        }
    }
    
    /// <summary>
    /// Stays incomplete, and is retried on each Perform, until IsShootAvailable returns true; it
    /// then fires once.
    /// </summary>
    class ShootBlasterAction : AiAction {
        public ShootBlasterAction (AiTask task) : base(task) {}
        public override ActionCategory Category {get { return ActionCategory.Shooting; }}
        public override void Perform () {
            if (Self.IsShootAvailable()) {
                Self.DoShoot ();
                Completed = true;
            }
        }
    }
    
    class ChangeWeaponToFireSingle : AiAction {
        public ChangeWeaponToFireSingle (AiTask task) : base(task) {}
        public override ActionCategory Category {get { return ActionCategory.Config; }}
        public override void Perform () {
            Self.SwitchFireMode (SpaceshipControl.FireMode.Single);
            Completed = true;
        }
    }
    
    /// <summary>
    /// Inherits the Config category from ChangeWeaponToFireSingle and only switches to full fire
    /// mode.
    /// </summary>
    class ChangeWeaponToFireFull : ChangeWeaponToFireSingle {
        public ChangeWeaponToFireFull (AiTask task) : base(task) {}
        public override void Perform () {
            Self.SwitchFireMode (SpaceshipControl.FireMode.Full);
            Completed = true;
        }
    }

    class EvadeAction : AiAction {
        public float lifetime;
        public float movementChangeTime;
        private float roll=0, pitch=0, yaw=0;
        /// <summary>
        /// lifetime is an absolute deadline in fixed time. movementChangeTime starts at
        /// float.MinValue, so the first Perform always picks new rates.
        /// </summary>
        public EvadeAction (AiTask task, float timespan) : base(task) {
            lifetime = Time.fixedTime + timespan;
            movementChangeTime = float.MinValue;
        }

        public override ActionCategory Category {get { return ActionCategory.Turning; }}
        
        public override void Perform () {
            if (Time.fixedTime > lifetime) {
                Completed = true;
                return;
            }
            
            if (Time.fixedTime > movementChangeTime) {
                // Each rate is drawn from -0.5 to 0.5 and held for 1 to 5 seconds; for example, a
                // draw of 0.2 gives a roll of 0.3.
                roll = 0.5f - Random.Range (0f, 1f);
                pitch = 0.5f - Random.Range (0f, 1f);
                yaw = 0.5f - Random.Range (0f, 1f);
                movementChangeTime = Time.fixedTime + Random.Range(1f, 5f);
            }
            // The held rates are applied again on every tick between changes.
            Self.RotateRollPitchYaw (roll, pitch, yaw);
        }
    }

    class AvoidCollisionAction : AiAction {
        public float lifetime;
        private float distance = 100;
        private float roll=0, pitch=0, yaw=0;
        LayerMask shipExteriorMask;
        Vector3[] alternatives = new [] {
            new Vector3(0, 1, 0),
            new Vector3(0, -1, 0),
            new Vector3(0, 0, 1),
            new Vector3(0, 0, -1)
        };
        /// <summary>
        /// The probe length is taken from the ship's speed when the action is created, and each
        /// cast applies a floor of 100.
        /// </summary>
        public AvoidCollisionAction (AiTask task, float timespan) : base(task) {
            lifetime = Time.fixedTime + timespan;
            distance = Self.Speed;
            shipExteriorMask = 1 << LayerMask.NameToLayer("ShipExterior");
        }
        
        public override ActionCategory Category {get { return ActionCategory.Turning; }}

        public override void Perform () {
            if (Time.fixedTime > lifetime) {
                Completed = true;
                return;
            }

            // The ship's own colliders are disabled so the sphere casts do not hit this ship.
            foreach (var c in Self.colliders) {
                c.enabled = false;
            }
            // Four probes tilt the nose down, up, right and left. For a = (0,1,0) the direction is
            // Forward minus Up, normalized, which is 45 degrees below the nose. A miss scores
            // 1000, the largest score sorts first, and ties keep array order.
            var alternativesWithDistance = alternatives.Select(a => {
                                    var dir = (Self.Forward - a.y * Self.Up + a.z * Self.Right).normalized;
                                    RaycastHit hitInfo;
                                    var hit = Physics.SphereCast(Self.Position + Self.Center, Self.length / 2f, dir, out hitInfo, Mathf.Max(100, distance), shipExteriorMask);
                                    Debug.DrawLine(Self.Position + Self.Center, Self.Position + Self.Center + dir * Mathf.Max(100, distance), Color.yellow);
                                    var hitDistance = hit ? hitInfo.distance : 1000f;
                                    return new {vector = a, distance = hitDistance};
                                })
                                .OrderByDescending(a => a.distance);

            // The query is lazy, so all four casts run here while the colliders are still
            // disabled. Moving the re-enable loop above this line would let the casts hit the ship
            // itself.
            var bestDir = alternativesWithDistance.Select(a => a.vector).FirstOrDefault();

            foreach (var c in Self.colliders) {
                c.enabled = true;
            }
            if (bestDir != Vector3.zero) {
                // Every alternative has x = 0, so roll stays 0, y becomes pitch and z becomes yaw.
                Self.RotateRollPitchYaw (bestDir.x, bestDir.y, bestDir.z);
            }
        }
    }
    
    

    public class AiScheduler: IMissionGoalVisitor {
        public AiScheduler (SpaceshipControl self) {
            Self = self;
        }

        private AiTask currentTask = null;
        public SpaceshipControl Self { get; set; }
        private FlightGroup FlightGroup { get { return Self.flightGroup; } }
        public string CurrentTask { get { return currentTask == null ? "(No Task)" : currentTask.ToString (); } }

        /// <summary>
        /// A task is kept until it reports Completed; only then is it dropped and a new one sought.
        /// </summary>
        public void Think () {
            if (currentTask != null && !currentTask.Completed) {
                return;
            }
            currentTask = null;
            FindNewTask ();
        }

        /// <summary>
        /// Goals are tried in order, and the first one that sets currentTask wins. If none does,
        /// currentTask stays null and Think tries again on its next call.
        /// </summary>
        protected void FindNewTask () {
            var goals = FlightGroup.orders;
            foreach (var goal in goals) {
                goal.Accept (this);
                if (currentTask != null) {
                    break;
                }
            }
        }

        public void Visit (TeamDestroyedGoal goal) {
            // If no ship of the listed teams exists, no task is set, and FindNewTask moves on to
            // the next goal.
            var target = ShipManager.instance.GetClosestShipOfTeam (Self, goal.Teams);
            if (target == null) {
                return;
            }
            
            currentTask = new DestroyEnemyShipTask (this, goal, target);
        }

        /// <summary>
        /// Decide runs before Act on every call, so the actions performed include any added by this
        /// tick's checks.
        /// </summary>
        public void Act () {
            if (currentTask != null && !currentTask.Completed) {
                currentTask.Decide ();
                currentTask.Act ();
            }
        }
    }

    /// <summary>
    /// Derived tasks implement Decide to add actions to the set, and Act performs every action in
    /// the set on each call.
    /// </summary>
    public abstract class AiTask {
        public AiScheduler scheduler;
        public Mission.MissionGoal goal;
        
        public abstract void Decide ();

        protected AiActionSet actions = new AiActionSet ();

        public AiTask (AiScheduler scheduler, MissionGoal goal) {
            this.scheduler = scheduler;
            this.goal = goal;
        }

        public SpaceshipControl Self { get { return scheduler.Self; } }
        public bool Completed { get; set; }
        
        /// <summary>
        /// Both deadlines start at float.MinValue, so Evading and Dodging are false until a
        /// deadline is set.
        /// </summary>
        float evasiveDeadline = float.MinValue;
        public bool Evading { get { return Time.fixedTime < evasiveDeadline; } }
        
        float dodgeDeadline = float.MinValue;
        public bool Dodging { get { return Time.fixedTime < dodgeDeadline; } }
        
        public void DecideEvasive() {
            // More than three recent hits open a 3-second evasive window and use up three hits;
            // for example, 5 hits leave 2.
            if (Self.recentHits > 3) {
                evasiveDeadline = Time.fixedTime + 3f;
                Self.recentHits -= 3;
            }
            if (Evading) {
                // New accelerate and evade actions at priority 10 are added on every call while
                // the window lasts.
                actions.Add(new AccelerateAction(this, 1f) {Priority = 10});
                actions.Add(new EvadeAction(this, 3f) {Priority = 10});
            }
        }

        public void DecideDodgeCollision() {
            // This single-bit mask limits the cast to the ShipExterior layer.
            var shipExteriorMask = 1 << LayerMask.NameToLayer("ShipExterior");
            RaycastHit hitInfo;
            foreach (var c in Self.colliders) {
                c.enabled = false;
            }

            // The look-ahead is max(100, speed): at speed 250 it is 250, and at speed 40 it is
            // 100. The sphere radius is half the ship length.
            var hit = Physics.SphereCast(Self.Position + Self.Center, Self.length / 2f, Self.Forward, out hitInfo, Mathf.Max(100, Self.Speed), shipExteriorMask);
            foreach (var c in Self.colliders) {
                c.enabled = true;
            }
            Debug.DrawLine(Self.Position + Self.Center, Self.Position + Self.Center + Self.Forward * Mathf.Max(100, Self.Speed), Color.magenta);

            if (hit) {
                // A hit opens a 1-second dodge window and adds an AvoidCollisionAction that lasts
                // 1 second.
                dodgeDeadline = Time.fixedTime + 1f;

                actions.Add(new AvoidCollisionAction(this, 1f));
            }
        }
        
        public virtual void Act() {
            foreach (var action in actions) {
                action.Perform();
            }
        }
    }
}
