/*
 * Runs ten turns shared round-robin by three asteroids, starting each turn's countdown coroutine
 * on this manager, then announces the top scorer and reloads the scene. The static instance lets
 * other objects call Next to move play on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class AsteroidManager : MonoBehaviour
{
    public static AsteroidManager instance;

    public BadAsteroid[] badAsteroids;
    public Text announcementText;

    private int turn;
    private int currentAsteroid;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        currentAsteroid = Random.Range(0, 2);
        StartCoroutine(badAsteroids[currentAsteroid].CountDownForTurnEnd());
    }

    public void Next()
    {
        turn++;

        // Initialize starts the first turn, so the tenth call to Next ends the game after ten
        // turns.
        if(turn > 9)
        {
            EndGame();
        }
        else
        {
            currentAsteroid++;
            if (currentAsteroid == 3) currentAsteroid = 0;

            StartCoroutine(badAsteroids[currentAsteroid].CountDownForTurnEnd());
        }
    }

    private void EndGame()
    {
        int highScore = Mathf.Max(badAsteroids[0].score, badAsteroids[1].score, badAsteroids[2].score);
        BadAsteroid highAsteroid = null;

        foreach(BadAsteroid asteroid in badAsteroids)
        {
            // On a tie, the last asteroid in array order with the high score wins.
            if (asteroid.score == highScore)
                highAsteroid = asteroid;
        }

        announcementText.enabled = true;
        announcementText.text = "Victory for " + highAsteroid.name + "!\nScore: " + highAsteroid.score;

        StartCoroutine(Close());
    }

    private IEnumerator Close()
    {
        yield return new WaitForSeconds(5);

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
