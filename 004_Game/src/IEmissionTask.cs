/*
 * Handle of a particle emission started by ParticleSystemsController (EmitInPosition/EmitInTransform),
 * given back to it to stop the emission (StopTask).
 */
public interface IEmissionTask
{
}
