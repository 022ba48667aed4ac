/*
 * Loads one of the three scenes by the name under which Scenes.Register builds it; the buttons in
 * the scenes call these functions.
 */
using UnityEngine;

public static class GameScreensFunctions
{
    public static void GoToGame()
    {
        Application.LoadLevel("Game");
    }

    public static void GoToMainScreen()
    {
        Application.LoadLevel("MainScreen");
    }

    public static void GoToTutorial()
    {
        Application.LoadLevel("Tutorial");
    }
}
