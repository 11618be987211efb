/*
 * Sets the static Instance to the last object to run Awake, holds two public speed values, and
 * offers a static call that quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class DemosceneManager : MonoBehaviour
{
    public static DemosceneManager Instance;

    public float blinkSpeed = 1;
    public float swipeSpeed = 1f;

    void Awake()
    {
        Instance = this;
    }

    public static void ExitApp()
    {
        Application.Quit();
    }
}
