// Stands in for Stan's Assets' SA_Singleton<T>: one lazily made instance per type.
public class SA_Singleton<T> where T : class, new() {
	static T mInstance;

	public static T Instance {
		get {
			// A plain object here; the real singleton is a MonoBehaviour on a GameObject.
			if (mInstance == null) mInstance = new T();
			return mInstance;
		}
	}
}
