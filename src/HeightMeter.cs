/*
 * Shows the target's y as whole metres; the int cast truncates, so 3.7 shows as 3m.
 */
using UnityEngine;
using TMPro;

public class HeightMeter : MonoBehaviour
{
    [SerializeField] private Transform _target;
    [SerializeField] private TMP_Text _heightText;

    private void Update()
    {
        TrackTargetHeight();
    }

    private void TrackTargetHeight()
    {
        _heightText.text = "Height: " + ((int)_target.transform.position.y).ToString() + "m";    
    }

}
