/*
 * Plain value holder for one friend entry's name, id, profile image address and install flag.
 */
using UnityEngine;

public struct FBFriend
{
    public string nickname { get; set; }
    public string userid { get; set; }
    public string profileImageUrl { get; set; }
    public bool isAppInstalled { get; set; }
}
