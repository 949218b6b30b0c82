// Stands in for the split-test service's view of the player's test assignments, which the service hands to the
// game. It holds the assignments the host gives it, as if they had already been fetched.
using System.Collections.Generic;

public class ABTestIterable
{
    private readonly List<ABTestAssignment> assignments;

    public ABTestIterable(params ABTestAssignment[] assignments)
    {
        this.assignments = new List<ABTestAssignment>(assignments);
    }

    public bool HasOnlineData()
    {
        return true;
    }

    public IList<ABTestAssignment> GetGroupAssignments()
    {
        return assignments;
    }

    public void OnDestroy()
    {
    }
}
