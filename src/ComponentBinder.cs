/*
 * Copies a value every frame from a field or property of one component to a member of another,
 * finding both by reflection from names set in the Inspector. Each BindingEnd finds its component
 * by type name and its member by name on first access, then caches both. Update compares each
 * end's hash of its three settings with the last frame's hash and clears that end's cache when the
 * hash changes. It copies only when both members resolve. Errors while reading or writing are
 * swallowed, so a failed read yields null and a failed write leaves the target unchanged.
 */
using System;
using System.Reflection;
using UnityEngine;

public class ComponentBinder : MonoBehaviour
{
    [Serializable]
    public class BindingEnd
    {
        [SerializeField]
        public GameObject gameObject;
        [SerializeField]
        public string componentName;
        [SerializeField]
        public string member;

        protected MonoBehaviour component;
        /// <summary>
        /// The lookup by type name runs once and is cached. A component that is missing or is not a
        /// MonoBehaviour leaves null, and the lookup is then retried on every access.
        /// </summary>
        public MonoBehaviour Component
        {
            get
            {
                if(component == null && gameObject != null)
                {
                    component = gameObject.GetComponent(componentName) as MonoBehaviour;
                }
                return component;
            }
        }

        protected MemberInfo memberInfo;
        public MemberInfo MemberInfo
        {
            get
            {
                // A public field with the given name is preferred, and a property is tried only
                // when no such field exists.
                if(memberInfo == null && Component != null)
                {
                    memberInfo = Component.GetType().GetField(member);
                    if (memberInfo == null)
                    {
                        memberInfo = Component.GetType().GetProperty(member);
                    }
                }
                return memberInfo;
            }
        }
        
        public object Value
        {
            get
            {
                try
                {
                    if (MemberInfo != null)
                    {
                        if (MemberInfo is FieldInfo)
                        {
                            // Uses the cached component field directly, which is already filled
                            // because evaluating MemberInfo went through the Component getter.
                            return ((FieldInfo) MemberInfo).GetValue(component);
                        }
                        else
                        {
                            return ((PropertyInfo)MemberInfo).GetValue(component, null);
                        }
                    }
                }
                catch
                {


                }
                return null;
            }
            set
            {
                try
                {
                    if (MemberInfo != null)
                    {
                        if (MemberInfo is FieldInfo)
                        {
                            ((FieldInfo)MemberInfo).SetValue(component, value);
                        }
                        else
                        {
                            ((PropertyInfo)MemberInfo).SetValue(component, value, null);
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Combines the three settings so Update can notice edits. GetHashCode is called on each of
        /// them, so all three must be non-null.
        /// </summary>
        public override int GetHashCode()
        {
            return gameObject.GetHashCode() ^ componentName.GetHashCode() ^ member.GetHashCode();
        }

        public void Rebind()
        {
            component = null;
            memberInfo = null;
        }
    }

    public BindingEnd source;
    public BindingEnd target;
    public enum BindValueMode
    {
        BindValueToString,
        BindObjectValue
    };
    public BindValueMode BindMode;

    /// <summary>
    /// These start at zero, so any end whose settings hash is not zero is rebound on the first
    /// Update.
    /// </summary>
    protected int previousSourceHash;
    protected int previousTargetHash;

    void Update()
    {
        if(source.GetHashCode() != previousSourceHash)
        {
            source.Rebind();
            previousSourceHash = source.GetHashCode();
        }
        if(target.GetHashCode() != previousTargetHash)
        {
            target.Rebind();
            previousTargetHash = target.GetHashCode();
        }

        if(source.MemberInfo != null && target.MemberInfo != null)
        {
            if (BindMode == BindValueMode.BindValueToString)
            {
                // A null source value is written as an empty string.
                target.Value = Convert.ToString(source.Value);
            }
            else
            {
                // The object is assigned as is. When its type does not fit the target member, the
                // setter throws, the exception is swallowed and the target keeps its value.
                target.Value = source.Value;
            }
        }
    }
}
