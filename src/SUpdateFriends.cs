/*
 * Carries the friends-list answer, a status plus id sets for friends, incoming and outgoing
 * requests, to UserManager.UpdateFriends in one call.
 */
using System.Collections.Generic;

/// <summary>
/// Server message: Answer to CGetFriendsList.
/// </summary>
public class SUpdateFriends
{
    public QueryStatusCode Status;
    public HashSet<int> Friends = new HashSet<int>();
    public HashSet<int> PendingIn = new HashSet<int>();
    public HashSet<int> PendingOut = new HashSet<int>();

    public void Execute()
    {
        UserManager.GetInstance().UpdateFriends(Status, Friends, PendingIn, PendingOut);
    }
}
