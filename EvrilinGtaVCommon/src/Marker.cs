/*
 * Describes one world marker: type, placement, size, colour and animation flags, which
 * PerFrameFunctions passes to World.DrawMarker each frame while TaskMediator has drawing enabled.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using GTA;
using GTA.Math;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Being a struct, markers are compared by their field values, so TaskMediator's Contains and
    /// Remove match any marker with equal settings.
    /// </summary>
    public struct Marker
    {
        public bool BopUpAndDown { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Used for both the X and Y scale when drawn, while Height sets Z.
        /// </summary>
        public float Diameter { get; set; }
        private Vector3 _direction;
        public Vector3 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        public bool DrawOnEntities { get; set; }
        public bool FaceCamera { get; set; }
        public float Height { get; set; }
        public Vector3 Position { get; set; }

        public bool Rotate { get; set; }
        private Vector3 _rotation;
        public Vector3 Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public MarkerType Type { get; set; }
    }
}
