using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the game: one panel a GameState, in the enum's order, and the texts that GameController
/// updates.
/// </summary>
public class UIController : MonoBehaviour
{
    public List<GameObject> statePanels;
    public Text difficultyText;
    public Text livesText;
    public Text scoreText;
    public Text pointsText;
    public Text powerupText;
    public Text highScoreText;

    private int score;

    public void UpdateState(GameState state)
    {
        for (int i = 0; i < statePanels.Count; i++)
        {
            statePanels[i].SetActive(i == (int)state);
        }
    }
    public void UpdateDifficulty(int difficulty)
    {
        difficultyText.text = "< Difficulty " + (difficulty + 1) + " >";
    }
    public void UpdateLives(int lives)
    {
        livesText.text = "Lives " + lives;
    }
    public void InitScore(int score)
    {
        this.score = score;
        scoreText.text = "Score " + score;
        pointsText.text = "";
        powerupText.text = "";
    }
    public void UpdateScore(int score, int points)
    {
        this.score = score;
        scoreText.text = "Score " + score;
        pointsText.text = "+" + points;
    }
    public void ShowPowerup(string name, Color color)
    {
        powerupText.text = name;
        powerupText.color = color;
    }
    /// <summary>
    /// highScore is the one before this game: a new one shows this game's score instead.
    /// </summary>
    public void ShowHighScore(bool isNew, int highScore)
    {
        highScoreText.text = isNew ? "New high score " + score : "High score " + highScore;
    }
}
