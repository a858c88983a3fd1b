// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour and BaseRaycaster (stubs/Unity): plain, only the members BraviLor calls.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual BaseRaycaster rootRaycaster
        {
            get
            {
                BaseRaycaster r = this;
                for (var t = transform.parent; t != null; t = t.parent) { var x = t.GetComponent<BaseRaycaster>(); if (x != null) r = x; }
                return r;
            }
        }
    }
}
