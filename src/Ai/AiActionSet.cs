using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ai {
    /// <summary>
    /// The actions that run each tick, one per category. A held action that has not completed
    /// stays against a new one of the same type or of lower priority; completed actions leave.
    /// </summary>
    public class AiActionSet : IEnumerable<AiAction> {
        private Dictionary<AiAction.ActionCategory, AiAction> actions = new Dictionary<AiAction.ActionCategory, AiAction> ();

        public void Add (AiAction action) {
            AiAction held;
            if (actions.TryGetValue (action.Category, out held) && !held.Completed
                && (held.GetType () == action.GetType () || action.Priority < held.Priority)) {
                return;
            }
            actions[action.Category] = action;
        }

        public IEnumerator<AiAction> GetEnumerator () {
            foreach (var done in actions.Where (pair => pair.Value.Completed).ToList ()) {
                actions.Remove (done.Key);
            }
            return actions.Values.ToList ().GetEnumerator ();
        }

        IEnumerator IEnumerable.GetEnumerator () {
            return GetEnumerator ();
        }
    }
}
