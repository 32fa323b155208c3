// Stand-in for Unity's object model: objects, game objects, components, transforms, scriptable
// objects, coroutines and messages. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int cNextId;
        internal bool mDestroyed;
        internal bool mIsAsset;
        readonly int mId = ++cNextId;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }
        public HideFlags hideFlags;

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && mDestroyed); }
        public override int GetHashCode() { return mId; }

        static bool IsNull(Object o) { return (object)o == null || o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object o) { if (!IsNull(o)) Engine.Destroy(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.mKeep = true;
        }
        public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type t)
        {
            // Only components on active scene game objects are searched here, so scriptable
            // objects and other objects that are not components are never returned, whereas
            // Unity's FindObjectsOfType also returns such loaded objects.
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.mComponents).Where(c => t.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
        }
        public static Object Instantiate(Object original) { return Serializer.Instantiate(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Serializer.Instantiate(original, position, rotation);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Serializer.Create(t);
            // Only OnEnable is sent to the new instance here, through Engine.Enable; Unity also
            // sends Awake to a newly created scriptable object.
            Engine.Enable(so);
            return so;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken, mEnableSent, mStarted;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        /// <summary>
        /// A tag that is not defined just compares unequal in this stub, unlike Unity, which raises
        /// an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) { return mGameObject.tag == t; }

        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return mGameObject.GetComponent(t); }
        public Component GetComponent(string typeName) { return mGameObject.GetComponent(typeName); }
        public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type t) { return mGameObject.GetComponentsInChildren(t); }

        public void SendMessage(string m) { mGameObject.SendMessage(m); }
        public void SendMessage(string m, object value) { mGameObject.SendMessage(m, value); }
        public void SendMessage(string m, SendMessageOptions o) { mGameObject.SendMessage(m, o); }
        public void SendMessage(string m, object value, SendMessageOptions o) { mGameObject.SendMessage(m, value, o); }
        public void BroadcastMessage(string m, SendMessageOptions o) { mGameObject.BroadcastMessage(m, o); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set { if (mEnabled != value) { mEnabled = value; Engine.Sync(this); } }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, Engine.AnyInstance, null, Type.EmptyTypes, null);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true, mKeep;
        readonly Transform mTransform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            mIsAsset = Engine.sAssetDepth > 0;
            mTransform = new Transform();
            Attach(mTransform);
            Engine.Register(this);
        }

        public Transform transform { get { return mTransform; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActiveRecursively(bool value)
        {
            foreach (Transform t in mTransform.Descendants()) t.gameObject.mActiveSelf = value;
            Engine.SyncTree(this);
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            c.mIsAsset = mIsAsset;
            mComponents.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type == typeof(Collider) ? typeof(BoxCollider) : r.type);
            var c = (Component)Serializer.Create(t);
            Attach(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            foreach (var c in mComponents) if (t.IsInstanceOfType(c) && !c.mDestroyed) return c;
            return null;
        }
        public Component GetComponent(string typeName)
        {
            foreach (var c in mComponents) if (c.GetType().Name == typeName && !c.mDestroyed) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type t)
        {
            return mTransform.Descendants().Where(d => d.gameObject.activeInHierarchy)
                .SelectMany(d => d.gameObject.mComponents).Where(c => t.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
        }

        public static GameObject Find(string name)
        {
            // Only a game object's own name is matched here, so a name containing '/' finds
            // nothing unless an object is literally named that way; Unity's GameObject.Find treats
            // '/' as a path through the hierarchy.
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string m) { Engine.Send(this, m, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, object value) { Engine.Send(this, m, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, SendMessageOptions o) { Engine.Send(this, m, null, o); }
        public void SendMessage(string m, object value, SendMessageOptions o) { Engine.Send(this, m, value, o); }
        public void BroadcastMessage(string m, SendMessageOptions o)
        {
            bool any = false;
            foreach (Transform t in mTransform.Descendants())
                any |= Engine.Send(t.gameObject, m, null, SendMessageOptions.DontRequireReceiver);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 mPosition;
        Quaternion mRotation = Quaternion.identity;
        Vector3 mScale = Vector3.one;
        Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mPosition; } set { mPosition = value; } }
        public Quaternion localRotation { get { return mRotation; } set { mRotation = value; } }
        public Vector3 localScale { get { return mScale; } set { mScale = value; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(mPosition, mRotation, mScale);
                return mParent == null ? local : mParent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return mParent == null ? mPosition : mParent.localToWorldMatrix.MultiplyPoint3x4(mPosition); }
            set { mPosition = mParent == null ? value : mParent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mRotation : mParent.rotation * mRotation; }
            set { mRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            // The scale here is a plain component-wise product up the parent chain that ignores
            // rotation, while Unity's lossyScale accounts for rotated parents, so the two differ
            // under a scaled and rotated parent.
            get { return mParent == null ? mScale : Vector3.Scale(mParent.lossyScale, mScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public void Rotate(Vector3 eulers) { mRotation = mRotation * Quaternion.Euler(eulers); }

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent == value) return;
                Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
                if (mParent != null) mParent.mChildren.Remove(this);
                mParent = value;
                if (value != null) value.mChildren.Add(this);
                position = p; rotation = r;
                mScale = value == null ? s : Vector3.Scale(s, Inv(value.lossyScale));
                Engine.SyncTree(gameObject);
            }
        }
        static Vector3 Inv(Vector3 v) { return new Vector3(1 / v.x, 1 / v.y, 1 / v.z); }

        public Transform root { get { return mParent == null ? this : mParent.root; } }
        public int childCount { get { return mChildren.Count; } }
        public IEnumerator GetEnumerator() { return mChildren.ToList().GetEnumerator(); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.mChildren.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> Descendants()
        {
            yield return this;
            foreach (var c in mChildren.ToList())
                foreach (var d in c.Descendants()) yield return d;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWait;
        internal float mResumeAt;
        internal int mSteppedFrame = -1;
        internal bool mDone;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int mDoneFrame;
        public bool isDone { get { return Time.frameCount >= mDoneFrame; } }
    }
}
