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
            public float endAngle = 360f;
            public Color outlineColor = Color.black;
            public Color fillColor = Color.white;
        }

        public UserProps settings = new UserProps();
    }
}
