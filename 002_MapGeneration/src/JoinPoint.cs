/*
 * Holds two grid positions, Origin and Connector, as one value type.
 */
using Microsoft.Xna.Framework;

namespace MapGeneration
{
    public struct JoinPoint
    {
        public Point Origin;
        public Point Connector;
    }
}
