/*
 * Boundary in the flappy mini-game: a 2D collision with a Player-tagged object that has an
 * IDamageable raises the obstacle-touched event, applies this damage of 1 and plays the fail
 * sound.
 */
using UnityEngine;

public class FBBoundaries : MonoBehaviour, IDamager
{
    public float damage { get; set; }

    private void Awake()
    {
        damage = 1;
    }
    private void OnCollisionEnter2D(Collision2D other) 
        {
            if(other.gameObject.CompareTag("Player") && 
                other.gameObject.TryGetComponent(out IDamageable victim))
                {
                    Flappy.Obstacle.OnTouched.Invoke();

                    Hurt(victim);
                    FModHandler.Play("event:/MiniGameFlappy/Fail");
                }
                
        }
    
    public void Hurt(IDamageable victim)
    {
        victim.GetHurt(this);
    }
}
