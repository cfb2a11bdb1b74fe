using Mission;
using UnityEngine;

namespace Ai {
    /// <summary>
    /// Hunts one enemy ship until it is destroyed: turns to it, matches its speed in bolt range,
    /// shoots when the aim is good and breaks off before ramming; evading and dodging come first.
    /// </summary>
    public class DestroyEnemyShipTask : AiTask {
        public SpaceshipControl target;
        /// <summary>
        /// Closer than this the ship turns away instead of ramming.
        /// </summary>
        public float breakOffDistance = 40f;
        public float shootDeviation = 0.003f;

        public DestroyEnemyShipTask (AiScheduler scheduler, MissionGoal goal, SpaceshipControl target) : base(scheduler, goal) {
            this.target = target;
            Self.Target = target;
        }

        public override void Decide () {
            if (target == null || target.Destroyed) {
                Completed = true;
                return;
            }
            DecideEvasive ();
            DecideDodgeCollision ();
            if (Evading || Dodging) {
                return;
            }
            var distance = Vector3.Distance (Self.Position, target.Position);
            var range = Self.BlasterSpeed * Self.BlasterLifetime;
            if (distance < breakOffDistance) {
                actions.Add (new LookAwayFromTargetAction (this, target));
            } else if (distance < range) {
                actions.Add (new AimAtTargetAction (this, target));
            } else {
                actions.Add (new LookAtTargetAction (this, target));
            }
            actions.Add (distance < range ? new MatchSpeedAction (this, target) : new AccelerateAction (this, 1f));
            actions.Add (distance < range / 2 ? new ChangeWeaponToFireFull (this) : new ChangeWeaponToFireSingle (this));
            if (distance < range && Self.GetAimDeviation () < shootDeviation) {
                actions.Add (new ShootBlasterAction (this));
            }
        }

        public override string ToString () {
            return "DestroyEnemyShip " + target.id;
        }
    }
}
