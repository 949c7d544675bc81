/*
 * Fades the attached renderer's material "_Color" between random grey shades. Start picks two
 * greys and schedules ChangeColor every _interval seconds. Each ChangeColor call makes the old
 * target the new start, picks a fresh target and resets the timer. Update blends the two along
 * _transitionCurve until _transitionDuration has passed.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ColorChanger : MonoBehaviour
{
    private Renderer _renderer;
    [SerializeField] private float _interval = 1f;
    [SerializeField] private float _transitionDuration = 0.5f;
    [SerializeField] private AnimationCurve _transitionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private Color _targetColor;
    private Color _currentColor;
    private float _transitionTime;

    private void Start()
    {
        _renderer = GetComponent<Renderer>();
        _currentColor = Color.Lerp(Color.white, Color.black, Random.value);
        _targetColor = Color.Lerp(Color.white, Color.black, Random.value);
        _transitionTime = 0f;

        // With no initial delay, the first ChangeColor call replaces the random start colour from
        // Start with _targetColor.
        InvokeRepeating(nameof(ChangeColor), 0f, _interval);
    }

    private void ChangeColor()
    {
        // The fade starts from the old target even if the fade toward it had not finished.
        _currentColor = _targetColor;
        _targetColor = Color.Lerp(Color.white, Color.black, Random.value);
        _transitionTime = 0f;
    }

    private void Update()
    {
        if (_transitionTime <= _transitionDuration)
        {
            float t = _transitionCurve.Evaluate(_transitionTime / _transitionDuration);
            _renderer.material.SetColor("_Color", Color.Lerp(_currentColor, _targetColor, t));
            _transitionTime += Time.deltaTime;
        }
    }
}
