namespace Mission
{
    /// <summary>
    /// An order given to a flight group; a visitor turns it into a task.
    /// </summary>
    public abstract class MissionGoal
    {
        public abstract void Accept(IMissionGoalVisitor visitor);
    }
}
