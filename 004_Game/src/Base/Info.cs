/*
 * Root base for loaded records, carrying the integer id marked as the multiton key.
 */
namespace Base
{
    [Local.BaseInfo]
    public abstract class Info<TypeName> : MultitonBehaviour<object, TypeName> where TypeName : Info<TypeName>
    {
        [MultitoneId]
        private int id;
        
        protected Info()
        {}
        
        public int Id { get { return id; } }
    }
}
