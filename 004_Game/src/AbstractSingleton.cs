public abstract class AbstractSingleton<TypeBase, TypeImpl>
  where TypeBase : class
  where TypeImpl : TypeBase, new()
{
    static TypeBase                         instance;

    /// <summary>
    /// Public accessor for instance
    /// </summary>
    public static TypeBase Instance
    {
        get
        {
            if (instance == null)
                instance = new TypeImpl() as TypeBase;

            return instance;
        }
    }

    /// <summary>
    /// Pass the name up the chain when implementing
    /// </summary>
    public virtual string SingletonName
    {
        get { return this.GetType().Name; }
    }
}
