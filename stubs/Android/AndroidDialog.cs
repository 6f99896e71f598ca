// Stands in for the Android exit dialog behind World.androidDialog: logs that it would show.
using UnityEngine;

public class AndroidDialog : MonoBehaviour
{
    public void showDialog()
    {
        Debug.Log("[android] exit dialog shown");
    }
}
