/*
 * Maps string keys to creators, each building a new instance of a concrete type through its
 * parameterless constructor and returning it as the shared base type. Callers register with
 * RegCreator and then build by key with Create.
 */
using System.Collections.Generic;

namespace ObsaRa
{
    public abstract class BaseCreator<Base>
    {
        public abstract Base Create();
    }

    public class Creator<Product, Base> : BaseCreator<Base> where Product : Base, new()
    {
        public override Base Create()
        {
            return new Product();
        }
    }

    public class Factory<Base>
    {
        public Base Create(string sType)
        {
            // An unregistered key makes the dictionary indexer throw KeyNotFoundException.
            return m_xCreatorMap[sType].Create();
        }
        public bool RegCreator(string sType, BaseCreator<Base> xCreator)
        {
            // A duplicate key returns false and keeps the first creator.
            if (m_xCreatorMap.ContainsKey(sType))
            {
                return false;
            }
            m_xCreatorMap.Add(sType, xCreator);
            return true;
        }
        private Dictionary<string, BaseCreator<Base>> m_xCreatorMap = new Dictionary<string, BaseCreator<Base>>();
    }
}
