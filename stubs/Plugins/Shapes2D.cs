// Stand-in for the Shapes2D Shape component: its settings are kept as state, nothing is drawn.
using System;
using UnityEngine;

namespace Shapes2D
{
    public class Shape : MonoBehaviour
    {
        [Serializable]
        public class UserProps
        {
            public float startAngle;
            public Color outlineColor = Color.black;
        }

        public UserProps settings = new UserProps();
    }
}
