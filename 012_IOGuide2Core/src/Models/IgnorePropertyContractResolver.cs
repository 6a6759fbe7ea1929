/*
 * Customises Newtonsoft.Json contracts in two ways. Properties whose type is a non-string
 * collection are skipped when the collection is empty. For types matching an entry in a fixed
 * table, a listed set of property names is removed.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.StructEntryInfos;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IOGuide2.Core.Models
{
    internal class IgnorePropertyContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        /// <summary>
        /// Keys are matched with IsAssignableFrom, so each entry also covers derived types and
        /// implementers. Names are compared with JSON property names, so a property renamed in JSON
        /// would no longer be removed.
        /// </summary>
        private readonly Dictionary<Type, string[]> _ignoreProperties = new Dictionary<Type, string[]>
        {
            {
                typeof(IOData), new string[]
                {
                    nameof(IOData.Tag),
                    nameof(IOData.Name),
                    nameof(IOData.IsVisible),
                    nameof(IOData.IsEditable),
                    nameof(IOData.Representation),
                    nameof(IOData.OnlineValueConverter),
                    nameof(IOData.ProjectValueConverter),
                }
            },
            {
                typeof(ExtraProperty), new string[]
                {
                    nameof(IOData.IsEditable),
                    nameof(IOData.IsVisible),
                    nameof(IOData.Representation),
                    nameof(IParam.DependencyParams),
                    nameof(IParam.Children),
                }
            },
            {
                typeof(Common.SolmetorParam.Validators.BitValidator), new string[]
                {
                    nameof(Common.SolmetorParam.Validators.BitValidator.Description),
                }
            },
            {
                typeof(IComponent), new string[]
                {
                    nameof(IComponent.Name),
                    nameof(IComponent.Description),
                }
            },
        };

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // only serialize properties that are not empty collections
            if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
            {
                property.ShouldSerialize = instance =>
                {
                    IEnumerable enumerable = null;

                    // this value could be in a public field or public property
                    switch (member.MemberType)
                    {
                        case MemberTypes.Field:
                            // The value is read by name from the instance's runtime type using
                            // public lookup. If no member is found, enumerable stays null.
                            enumerable = instance.GetType().GetField(member.Name)?.GetValue(instance) as IEnumerable;
                            break;
                        case MemberTypes.Property:
                            enumerable = instance.GetType().GetProperty(member.Name)?.GetValue(instance, null) as IEnumerable;
                            break;
                    }

                    // A null value passes, so a null collection is still written. An empty
                    // collection is dropped because its enumerator has no first element. Member
                    // kinds other than field and property also leave the value null and pass.
                    return enumerable == null || enumerable.GetEnumerator().MoveNext();
                };
            }

            return property;
        }

        protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            // Only the first matching key found is used, so a type matching two entries has only
            // one name list applied.
            var targetType = _ignoreProperties.Keys.FirstOrDefault(x => x.IsAssignableFrom(type));
            if (targetType != null)
            {
                var list = base.CreateProperties(type, memberSerialization);

                // Filtering uses PropertyName, the JSON name after any attribute renaming.
                list = list.Where(p => !_ignoreProperties[targetType].Contains(p.PropertyName)).ToList();
                return list;
            }

            return base.CreateProperties(type, memberSerialization);
        }
    }
}
