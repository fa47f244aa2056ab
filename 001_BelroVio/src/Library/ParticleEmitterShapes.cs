namespace BelroVio.Library
{
    /// <summary>
    /// The emitter's shape: ShapeWidth is a circle's radius, or with ShapeHeight a rectangle's size.
    /// </summary>
    public enum ParticleEmitterShapes
    {
        Circle,
        Rectangle,
    }
}
