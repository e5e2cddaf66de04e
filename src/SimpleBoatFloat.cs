using UnityEngine;

public class SimpleBoatFloat : MonoBehaviour
{
    // Высота вертикального подъёма/опускания
    public float floatAmplitude = 0.25f;
    // Скорость волнения
    public float floatSpeed = 0.5f;
    // Небольшой наклон по углам (градусы)
    public float tiltAmount = 2f;

    private Vector3 basePos;
    private Quaternion baseRot;

    void Start()
    {
        // Запоминаем исходные позицию и поворот
        basePos = transform.localPosition;
        baseRot = transform.localRotation;
    }

    void FixedUpdate()
    {
        // Сдвигаем лодку вверх-вниз по синусоиде
        float newY = Mathf.Sin(Time.time * floatSpeed) * floatAmplitude;
        // Offsets are applied to the start pose, so the boat never drifts; Start must run first.
        transform.localPosition = basePos + new Vector3(0f, newY, 0f);

        // Лёгкое покачивание на ±tiltAmount
        float pitchZ = Mathf.Sin(Time.time * floatSpeed * 0.7f) * tiltAmount;
        // The 0.7 and 0.8 factors keep the two tilt axes out of step. Nothing moves while
        // timeScale is 0, because FixedUpdate doesn't run.
        float rollX  = Mathf.Cos(Time.time * floatSpeed * 0.8f) * tiltAmount;

        // Итоговый угол = исходный + колебания
        transform.localRotation = baseRot * Quaternion.Euler(pitchZ, 0, rollX);
    }
}
