/*
 * Serializable record of a character's name, image string and integer selections for sex, skin,
 * hair, shirt, pant, shoes, hat and accessorie.
 */
using UnityEngine;

namespace Personalization
{
    [System.Serializable]
    public class Personalization
    {
        public string name = "";
        public int sex;
        public int skin;
        public int hair;
        public int shirt;
        public int pant;
        public int shoes;
        public int hat;
        public int accessorie;

        public string image = "";
    }
}
