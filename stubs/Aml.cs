// Stands in for the BelveNex host: its reading of a step of a task file into an AmlParam.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BelveNex.Plugins.Attributes;

namespace BelveNex.Plugins.Aml
{
    public static class AmlReader
    {
        /// <summary>
        /// The step's attributes become its parameters, renamed by the maps; its child elements
        /// become objects of the serializable types named by the elements.
        /// </summary>
        public static AmlParam ReadStep(XElement step, IEnumerable<ParameterMap> maps, IEnumerable<Type> objectTypes)
        {
            AmlParam p = new AmlParam();
            foreach (XAttribute attribute in step.Attributes())
            {
                string name = attribute.Name.LocalName;
                ParameterMap map = maps.FirstOrDefault(m => m.From.Equals(name, StringComparison.OrdinalIgnoreCase));
                p.Set(map != null ? map.To : name, attribute.Value);
            }
            foreach (XElement child in step.Elements())
            {
                Type type = objectTypes.FirstOrDefault(t => t.Name.Equals(child.Name.LocalName, StringComparison.OrdinalIgnoreCase));
                if (type == null)
                    continue;
                object item = Activator.CreateInstance(type);
                foreach (PropertyInfo property in type.GetProperties().Where(pi => pi.IsDefined(typeof(SerializableProperty))))
                {
                    XAttribute value = child.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(property.Name, StringComparison.OrdinalIgnoreCase));
                    if (value != null)
                        property.SetValue(item, value.Value);
                }
                p.AddObject(item);
            }
            return p;
        }
    }
}
