using UnityEngine;

namespace UrbanKeeper
{
    public class Item : MonoBehaviour // Clase para la interactividad de los items generados para levantar a los personajes y lanzarlos por los edificios
    {
        // Transform components:
        private Transform transform;
        // SpriteRenderer components:
        private SpriteRenderer spriteRenderer;
        // Returns if the item is falling:
        public bool isFalling 
        { get; set; }
        public enum Vfx 
        { 
            success,
            disappear
        }

        void Awake() // Permite almacenar todo aquel componente del cual dependa la clase
        {
            this.transform = GetComponent<Transform>();
            this.spriteRenderer = GetComponent<SpriteRenderer>();
        }
        void OnEnable()
        {
            if(!this.spriteRenderer.enabled)
            {
                this.spriteRenderer.enabled = true;
            }
        }
        void OnTriggerEnter2D(Collider2D collision) // Detecta si los elementos tocan el suelo 
        {
            if(collision.gameObject.tag == "Floor")
            {
                // An item that touches the floor costs a life before any of its effects play.
                Manager.instance.HurtPlayer();
                // Gets floor's point touched by item(when it had collided with floor, its position has been changed):
                Vector2 hitPoint = collision.ClosestPoint(this.transform.position);

                // Move item to remove it from screen after the visual fx:
                Move(false, () => 
                {
                    // Deactive item taking into account the VisualFX duration:
                    this.spriteRenderer.enabled = false; transform.localEulerAngles = Vector3.zero;
                    VisualFX disappear_fx = 
                        MonoBehaviourSingleton<VisualFXManager>.Instance.PlayVFXAt
                        ("Powder", new Vector3(hitPoint.x, hitPoint.y, this.transform.position.z));
                    // The item is deactivated halfway through the powder effect rather than at its
                    // end.
                    Invoke("Deactive", disappear_fx.Pduration / 2);
                });

                // Play sound effect:
                if(this.gameObject.GetComponent<SpriteRenderer>().sprite.name != "Bottle")
                    Manager.instance.PlaySound(Manager.Sound.crash);
                else
                    Manager.instance.PlaySound(Manager.Sound.glass);
            }
        }
        public void Move(bool value, System.Action output = null)
        {
            this.isFalling = true;
            // Passing true adds a new Rigidbody2D with a third of its gravity, its horizontal
            // position frozen, a small upward impulse and a random spin. This assumes the item
            // does not already have a Rigidbody2D.
            if(value) // Converts the item to rigidbody (2D) again if the item has been stacked to a character
            {
                Rigidbody2D addRigidbody = this.gameObject.AddComponent<Rigidbody2D>();
                addRigidbody.gravityScale = addRigidbody.gravityScale / 3;
                addRigidbody.constraints = RigidbodyConstraints2D.FreezePositionX;
                addRigidbody.AddForce(Vector2.up, ForceMode2D.Impulse);
                addRigidbody.AddTorque(Random.Range(-5f, 5f), ForceMode2D.Impulse);
            }
            else // Disable rigidbody
            {
                // Passing false needs an existing Rigidbody2D. The callback runs only in this
                // branch.
                this.gameObject.GetComponent<Rigidbody2D>().simulated = false;
                output?.Invoke();
            }
        }
        public void Disappear(Vector3 point) // Performs the VisualFX and the animation for removing the item from the screen
        {
            Move(false, () =>
            {
                // Coins are given only when the item disappears through this path after being
                // caught, never when it lands on the floor.
                Manager.instance.GiveCoinsToPlayer();
                this.spriteRenderer.enabled = false; transform.localEulerAngles = Vector3.zero;
                VisualFX disappearFx = 
                    MonoBehaviourSingleton<VisualFXManager>.Instance.PlayVFXAt
                    ("Portal", point, Quaternion.Euler(0,0,0));
                Invoke("Deactive", disappearFx.Pduration / 2);
            });
        }
        private void Deactive()
        {
            this.isFalling = false;
            this.gameObject.SetActive(false);
            // The Rigidbody2D is removed so that the next Move(true) on this reused item can add a
            // new one.
            Destroy(this.gameObject.GetComponent<Rigidbody2D>());
        }
    }
    public class Laucher : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D collision)
        {
            Item item = collision.gameObject.GetComponent<Item>();
            if(item)
            {
                // Only the animator of the current character type gets the trigger. Any other type
                // plays no animation.
                switch(Manager.instance.Pcharacter.Ptype) // Play animation above character:
                {
                    case Character.Type.boy:
                        Manager.instance.Pcharacter.Pboy.GetComponent<Animator>().SetTrigger("Torso"); break;
                    case Character.Type.girl:
                        Manager.instance.Pcharacter.Pgirl.GetComponent<Animator>().SetTrigger("Torso"); break;
                    case Character.Type.robot:
                        Manager.instance.Pcharacter.Probot.GetComponent<Animator>().SetTrigger("Torso"); break;
                }
                Vector2 point = collision.gameObject.transform.position;
                item.Disappear(new Vector3(point.x, point.y, this.transform.position.z));
                Manager.instance.PlaySound(Manager.Sound.get);
            }
        }
    }
}
