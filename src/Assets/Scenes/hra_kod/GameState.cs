/*
 * Holds one static flag that StartGame sets true, readable without any instance.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public static bool isGameActive = false;

    public void StartGame()
    {
        isGameActive = true;
        Debug.Log("Hra začala! Nápovědy se aktivují.");
    }
}
