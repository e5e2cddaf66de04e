// Stand-in for I2 Localization's Localize component: keeps the term it shows.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term { get; set; }
    }
}
