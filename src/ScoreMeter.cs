/*
 * Shows a running score in a text label and adds to it whenever the hook raises OnFishCatched. It
 * subscribes in OnEnable and unsubscribes in OnDisable, so it never adds to the score while
 * disabled.
 */
using UnityEngine;
using TMPro;

public class ScoreMeter : MonoBehaviour
{
    [SerializeField] private HookController _hook;
    [SerializeField] private TMP_Text _scoreText;
    private int _currentScore;

    private void OnEnable()
    {
        _hook.OnFishCatched += AddScore;
    }

    // Start is called before the first frame update
    void Start()
    {
        _currentScore = 0;

        UpdateScore();
    }

    private void OnDisable()
    {
        _hook.OnFishCatched -= AddScore;
    }
    private void AddScore(Fish fish)
    {
        // Puntuación extra por rareza del pescado
        float multiplier = 1;

        // Cold fish score double and hot fish half; the int cast truncates, e.g. a hot fish worth
        // 5 adds 2.
        if (fish.TempTag == "cold") multiplier = 2f;
        if (fish.TempTag == "hot") multiplier = 0.5f;

        _currentScore += (int)(fish.Score * multiplier);

        UpdateScore();
    }

    void UpdateScore()
    {
        _scoreText.text = "Score: " + _currentScore.ToString();
    }
}
