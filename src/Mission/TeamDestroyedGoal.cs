namespace Mission
{
    /// <summary>
    /// Every ship of the given teams is to be destroyed.
    /// </summary>
    public class TeamDestroyedGoal : MissionGoal
    {
        public SpaceshipTeam[] Teams { get; private set; }

        public TeamDestroyedGoal(params SpaceshipTeam[] teams)
        {
            Teams = teams;
        }

        public override void Accept(IMissionGoalVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
