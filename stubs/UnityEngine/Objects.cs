// Stand-in for the Unity engine's object model (UnityEngine namespace): not the engine.
// Objects, game objects and their components are kept in plain lists so the game can find,
// copy and destroy them; cameras and lights keep their settings and render nothing.
// MonoBehaviour keeps started coroutines, which the host steps once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public string name;

        /// <summary>Destroys at once (Unity waits for the end of the frame). A destroyed object compares equal to null, as in Unity.</summary>
        public static void Destroy( Object obj )
        {
            if ( (object)obj == null || obj.destroyed )
                return;
            obj.destroyed = true;
            obj.OnDestroyed();
        }

        /// <summary>A copy of a game object with copies of its components; other objects are copied field by field.</summary>
        public static Object Instantiate( Object original )
        {
            if ( original == null )
                throw new ArgumentException( "The Object you want to instantiate is null." );
            return original.CloneObject();
        }

        internal virtual void OnDestroyed() { }

        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static bool operator ==( Object x, Object y )
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            if ( xNull || yNull )
                return xNull && yNull;
            return ReferenceEquals( x, y );
        }
        public static bool operator !=( Object x, Object y ) { return !( x == y ); }
        public static implicit operator bool( Object exists ) { return exists != null; }

        public override bool Equals( object other ) { return other is Object && this == (Object)other; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> live = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        public GameObject( string name )
        {
            this.name = name;
            AddComponent<Transform>();
            live.Add( this );
        }

        public Transform transform { get { return GetComponent<Transform>(); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            c.name = name;
            components.Add( c );
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach ( Component c in components )
                if ( c is T && c != null )
                    return (T)c;
            return null;
        }

        /// <summary>The first component whose class is named TypeName.</summary>
        public Component GetComponent( string type )
        {
            foreach ( Component c in components )
                if ( c.GetType().Name == type && c != null )
                    return c;
            return null;
        }

        /// <summary>The first live game object named Name, or null.</summary>
        public static GameObject Find( string name )
        {
            foreach ( GameObject o in live )
                if ( o.name == name )
                    return o;
            return null;
        }

        internal void RemoveComponent( Component c ) { components.Remove( c ); }

        internal override void OnDestroyed()
        {
            live.Remove( this );
            foreach ( Component c in components.ToArray() )
                Destroy( c );
        }

        internal override Object CloneObject()
        {
            GameObject copy = new GameObject( name + "(Clone)" );
            copy.components.Clear();
            foreach ( Component c in components )
            {
                Component cc = (Component)c.CloneObject();
                cc.gameObject = copy;
                cc.name = copy.name;
                copy.components.Add( cc );
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }

        public T GetComponent<T>() where T : Component { return gameObject == null ? null : gameObject.GetComponent<T>(); }

        internal override void OnDestroyed()
        {
            if ( gameObject != null )
                gameObject.RemoveComponent( this );
        }

        internal override Object CloneObject() { return (Object)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Behaviour : Component
    {
    }

    /// <summary>Keeps its settings; nothing is rendered. Its pixel size is the screen's.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public float orthographicSize;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Light : Behaviour
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Frames = new Stack<IEnumerator>();

        internal Coroutine( MonoBehaviour owner, IEnumerator routine )
        {
            Owner = owner;
            Frames.Push( routine );
        }

        /// <summary>
        /// Runs until the next yield that waits: null waits one frame, a WWW waits until it is
        /// done, an IEnumerator runs nested in place. Returns false once finished or failed.
        /// </summary>
        internal bool Step()
        {
            while ( Frames.Count > 0 )
            {
                IEnumerator top = Frames.Peek();
                WWW waitingOn = top.Current as WWW;
                if ( waitingOn != null && !waitingOn.isDone )
                    return true;
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch ( Exception e )
                {
                    // As in Unity: the exception is logged and this coroutine ends.
                    Console.Error.WriteLine( e );
                    Application.CallLogCallback( e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception );
                    return false;
                }
                if ( !more )
                {
                    Frames.Pop();
                    continue;
                }
                IEnumerator nested = top.Current as IEnumerator;
                if ( nested != null )
                {
                    Frames.Push( nested );
                    continue;
                }
                return true;
            }
            return false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; the rest runs in StepCoroutines.</summary>
        public Coroutine StartCoroutine( IEnumerator routine )
        {
            Coroutine c = new Coroutine( this, routine );
            if ( c.Step() )
                running.Add( c );
            return c;
        }

        /// <summary>
        /// Called by the host once a frame (after Update): resumes every running coroutine whose
        /// owner still exists. Coroutines started during the call begin on their own first step.
        /// </summary>
        public static void StepCoroutines()
        {
            Coroutine[] now = running.ToArray();
            foreach ( Coroutine c in now )
            {
                if ( c.Owner == null || !c.Step() )
                    running.Remove( c );
            }
        }
    }
}
