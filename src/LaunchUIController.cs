/*
 * Every frame, hides the launch meter images while the hook is launched and shows them otherwise.
 * The fill is emptied when hidden, so the bar reappears empty after ResetHook clears HookLaunched.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaunchUIController : MonoBehaviour
{
    [SerializeField] private Image _areaImage;
    [SerializeField] private Image _fillImage;
    [SerializeField] private Image _arrowImage;
    [SerializeField] private RectTransform _arrowTransform;
    [SerializeField] private HookController _hookC;

    // Update is called once per frame
    void Update()
    {
        if (_hookC.HookLaunched)
        {
            _areaImage.enabled = false;
            _fillImage.enabled = false;
            _fillImage.fillAmount = 0;
            _arrowImage.enabled = false;
        }
        else
        {
            _areaImage.enabled = true;
            _fillImage.enabled = true;
            _arrowImage.enabled = true;
        }
    }
}
