/*
 * Jitters the camera's local position around a resting point while a shake timer stays above zero,
 * but only while gameManager.Play is true. ShakeBit, ShakeLot and ShakeOff set the strength and
 * the timer. LateUpdate offsets the position by a random point within shakeAmount, drains the
 * timer, and snaps back to the position saved in OnEnable.
 */
using UnityEngine;


public class CameraShake : MonoBehaviour
{
    // 카메라 흔들림의 지속시간 변수
    public GameManager gameManager;
    public float shakeTime = 0.1f;

    // 카메라 흔들림 세기 변수
    public float shakeAmount = 0.1f;

    // 카메라 흔들림 감소 계수
    public float decreaseFactor = 1.0f;

    // 카메라 트랜스폼
    public Transform camTransform;

    public float shake;

    Vector3 originalPos;

    void Awake()
    {
        // camTransform이 null값인지 체크
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }
    public void ShakeBit() {
        shakeAmount = 0.2f;
        shake = shakeTime;
    }
    public void ShakeLot(float shakeAmount = 0.5f) {
        this.shakeAmount = shakeAmount;
        // With decreaseFactor at 1, this lasts about 10 seconds of play unless ShakeOff ends it.
        shake = 10;

    }
    public void ShakeOff() {
        shakeAmount = 0;
        shake = 0;
        camTransform.localPosition = originalPos;
    }
    void OnEnable()
    {

        originalPos = camTransform.localPosition;

    }
    void LateUpdate()
    {
        if (gameManager.Play) {
            if (shake > 0)
            {
                camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shake = 0f;
                camTransform.localPosition = originalPos;
            }
            }
        }
}
