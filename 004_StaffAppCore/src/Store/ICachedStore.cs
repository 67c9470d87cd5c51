namespace StaffApp.Core.Store
{
    /// <summary>
    /// A store that keeps what it loaded in memory in front of the persisted store it wraps.
    /// </summary>
    public interface ICachedStore<TEntity> : IStore<TEntity>
    {
    }
}
