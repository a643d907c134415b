using System;
using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for Unity's <see cref="MonoBehaviour"/> object.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Creates a new child <see cref="GameObject"/> containing the requested components, instantiated under the
        /// <see cref="GameObject"/> owned by a <see cref="MonoBehaviour"/> instance.
        /// </summary>
        /// <param name="name">Name to be assigned to the newly created <see cref="GameObject"/></param>
        /// <param name="components">Components to attach to the newly instantiated <see cref="GameObject"/></param>
        /// <returns>the newly instantiated <see cref="GameObject"/> parented under the given <see cref="MonoBehaviour"/></returns>
        public static GameObject CreateChild(this MonoBehaviour behaviour, string name, params Type[] components)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "GameObject";
            }

            // Transform values are reset to identity before parenting, so the child ends up at its
            // parent's origin.
            var go = new GameObject(name, components);

            var tr = go.GetComponent<Transform>();
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            // SetParent keeps the local transform here, so the reset values are kept as local ones.
            tr.SetParent(behaviour.GetComponent<Transform>(), false);

            return go;
        }

        /// <summary>
        /// Instantiates a <see cref="GameObject"/> found at the path referenced by the provided
        /// <see cref="GameObject"/> <paramref name="source"/> and nests it under
        /// this instance of the <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </summary>
        /// <param name="source">
        /// The source <see cref="GameObject"/> prefab asset to instantiate and parent under
        /// this <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </param>
        /// <returns>
        /// The instantiated instances of the <see cref="GameObject"/> prefab asset
        /// under this <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </returns>
        public static GameObject CreateChild( this MonoBehaviour behaviour, GameObject source )
        {
            if (source == null)
            {
                return null;
            }

            // Instantiate adds "(Clone)" to the name, so the source name is put back.
            var instance         = UnityEngine.Object.Instantiate( source ) as GameObject;
            instance.name        = source.name;

            var transform        = instance.GetComponent<Transform>();
            // The instance is parented after it is created, so its world position from the prefab
            // is kept.
            transform.SetParent( behaviour.GetComponent<Transform>() );

            return instance;
        }

        /// <summary>
        /// Instantiates a <see cref="GameObject"/> found at the path referenced by the provided
        /// <see cref="GameObject"/> <paramref name="source"/> and nests it under
        /// this instance of the <see cref="MonoBehaviour"/> <paramref name="behaviour"/> 
        /// while assigning it the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="source">
        /// The source <see cref="GameObject"/> prefab asset to instantiate and parent under
        /// this <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </param>
        /// <param name="name">
        /// The string name argument to assign to the newly instantiated 
        /// <see cref="GameObject"/> <paramref name="source"/>.
        /// </param>
        /// <returns>
        /// The instantiated instances of the <see cref="GameObject"/> prefab asset
        /// under this <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </returns>
        /// <remarks>
        /// Empty or <c>null</c> <see cref="string"/> argument <paramref name="name"/> values will be treated as no value specified
        /// and fallback to the default renaming practice where the existing <see cref="GameObject.name"/> property will
        /// remain unchanged.
        /// </remarks>
        public static GameObject CreateChild( this MonoBehaviour behaviour, GameObject source, string name )
        {
            if (source == null)
            {
                return null;
            }

            // With an empty name, the instance takes the source's name, not Unity's "(Clone)"
            // suffixed name.
            if (string.IsNullOrEmpty(name))
            {
                name = source.name;
            }

            var instance        = UnityEngine.Object.Instantiate( source ) as GameObject;
            instance.name       = name;

            var transform       = instance.GetComponent<Transform>();
            transform.SetParent( behaviour.GetComponent<Transform>() );

            return instance;
        }
        
        /// <summary>
        /// Creates a new instance of the <see cref="Component"/> <typeparamref name="TComponent"/>,
        /// encapsulated in a new instance of a <see cref="GameObject"/> and nested under
        /// this instance of the <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </summary>
        /// <typeparam name="TComponent">
        /// <see cref="Type"/> constraint extending the base <see cref="Component"/> meta-type.  
        /// The type of the <see cref="Component"/> to instantiate and attach to the newly
        /// spawned <see cref="GameObject"/> that will be nested under the current
        /// <see cref="MonoBehaviour"/> object <paramref name="behaviour"/> argument.
        /// </typeparam>
        /// <returns>
        /// Returns the newly instantiated <see cref="Component"/> of <see cref="Type"/> <typeparamref name="TComponent"/>
        /// which is nested under the current <see cref="MonoBehaviour"/> object <paramref name="behaviour"/> argument.
        /// </returns>
        public static TComponent CreateChild< TComponent >( this MonoBehaviour behaviour) 
            where TComponent : Component
        {
            // Defaults the object name to the component's type name, for example "Rigidbody".
            return CreateChild<TComponent>( behaviour, typeof(TComponent).Name );
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Component"/> <typeparamref name="TComponent"/>,
        /// encapsulated in a new instance of a <see cref="GameObject"/> with the given <paramref name="name"/>, 
        /// and nests it under this instance of the <see cref="MonoBehaviour"/> <paramref name="behaviour"/>.
        /// </summary>
        /// <typeparam name="TComponent">
        /// <see cref="Type"/> constraint extending the base <see cref="Component"/> meta-type.  
        /// The type of the <see cref="Component"/> to instantiate and attach to the newly
        /// spawned <see cref="GameObject"/> that will be nested under the current
        /// <see cref="MonoBehaviour"/> object <paramref name="behaviour"/> argument.
        /// </typeparam>
        /// <param name="name">
        /// <see cref="String"/> argument to assign to the newly instantiated <see cref="GameObject"/>'s <see cref="GameObject.name"/> property.
        /// </param>
        /// <returns>
        /// Returns the newly instantiated <see cref="Component"/> of <see cref="Type"/> <typeparamref name="TComponent"/>
        /// which is nested under the current <see cref="MonoBehaviour"/> object <paramref name="behaviour"/> argument.
        /// </returns>
        public static TComponent CreateChild<TComponent>( this MonoBehaviour behaviour, string name) 
            where TComponent : Component
        {
            if (string.IsNullOrEmpty(name))
            {
                name = typeof (TComponent).Name;
            }

            var go = new GameObject(name);
            var tr = go.GetComponent<Transform>();
            // No transform reset here, unlike the Type[] overload. The new object's world pose is
            // kept as it is parented.
            tr.SetParent(behaviour.GetComponent<Transform>());

            // If the component type cannot be added, for example when it is abstract, Unity
            // returns null.
            var newComponent = go.AddComponent<TComponent>();
            return newComponent;
        }
    }
}
