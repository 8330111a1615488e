/*
 * Level root whose Awake gathers the ObjectSequence components in its hierarchy as shapes, next to
 * question definitions set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;

namespace Games.Cap9.Game3
{
    public class AladinLevel: MonoBehaviour 
    {
        public ObjectSequence[] shapes;
        public List<ShapeQuestionDefinition> levelShapeDefinitions;

        private void Awake()
        {
            shapes = GetComponentsInChildren<ObjectSequence>();
        }
    }
}
