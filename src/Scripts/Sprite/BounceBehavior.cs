using UnityEngine;

public class BounceBehavior : MonoBehaviour
{
    public const float MIN_BOUNCE_SPEED = 0.5f;
    public const float LOUDEST_BOUNCE_SPEED = 6f;

    public GameMaster gm;

    public AudioSource audioSource;

    private void OnCollisionEnter2D()
    {
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
        if (rigidBody == null || audioSource == null)
        {
            return;
        }

        float speed = rigidBody.velocity.magnitude;
        if (speed < MIN_BOUNCE_SPEED)
        {
            return;
        }

        float volume = Mathf.Clamp(speed / LOUDEST_BOUNCE_SPEED, 0.2f, 1f);
        SoundManager.PlaySound(gm.soundManager.lightBounceSound, audioSource, volume * 0.8f, volume, 0.95f, 1.05f, true, transform.position);
    }
}
