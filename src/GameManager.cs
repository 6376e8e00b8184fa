/*
 * Counts matchTime down each frame and shows it as minutes and seconds. At zero it hides the hook
 * and timer and shows the final score copied from the score text. At three seconds past zero it
 * loads MainMenu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;

public class GameManager : MonoBehaviour
{
    public TMP_Text timePassedText;
    private TimeSpan _timeSpan;

    public float matchTime;

    public GameObject hookController;
    public GameObject crono;
    public GameObject scoreText;
    public GameObject finalScoreText;

    void Update()
    {
        matchTime -= Time.deltaTime;

        _timeSpan = TimeSpan.FromSeconds(matchTime);

        timePassedText.text = _timeSpan.ToString("mm':'ss");

        NoTime();

    }

    public void NoTime()
    {
        // Once time is up, this runs every frame and repeats the same changes until the scene
        // loads.
        if (matchTime <= 0)
        {
            hookController.gameObject.SetActive(false);
            crono.gameObject.SetActive(false);
            finalScoreText.GetComponent<TMP_Text>().text = scoreText.GetComponent<TMP_Text>().text;
            scoreText.gameObject.SetActive(false);
            finalScoreText.gameObject.SetActive(true);
        }

        if (matchTime <= -3)
        {
            SceneManager.LoadScene("MainMenu");
        }
    }
}
