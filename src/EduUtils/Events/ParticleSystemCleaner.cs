namespace EduUtils.Events
{
    /// <summary>
    /// A particle effect that removes itself once it has played and reported it.
    /// </summary>
    public class ParticleSystemCleaner : ParticleSystemEvent
    {
        protected override void Done()
        {
            base.Done();
            Destroy(gameObject);
        }
    }
}
