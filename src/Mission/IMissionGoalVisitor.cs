/*
 * Visitor over mission goals, with one Visit overload for TeamDestroyedGoal.
 */
namespace Mission
{
    public interface IMissionGoalVisitor
    {
        void Visit(TeamDestroyedGoal goal);
    }
}
