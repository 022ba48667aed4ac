/*
 * Every frame writes GameController's static Score and LevelFake into this object's Text and into
 * the sibling HUDLevel text. It sets each alpha from ScoreAlpha and LevelAlpha and keeps the RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    public float ScoreAlpha = 1;
    public float LevelAlpha = 1;

    Text _scoreText;
    Text _levelText;

    void Awake()
    {
        _scoreText = GetComponent<Text>();
        // The level label is found by name under the same parent, so both labels must sit under
        // one object.
        _levelText = transform.parent.FindChild("HUDLevel").GetComponent<Text>();
    }

    void Update()
    {
        _scoreText.text = "" + GameController.Score;
        _scoreText.color = WithAlpha(_scoreText.color, ScoreAlpha);
        _levelText.text = "LEVEL " + GameController.LevelFake;
        _levelText.color = WithAlpha(_levelText.color, LevelAlpha);
    }

    Color WithAlpha(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
