namespace Core
{
	/// <summary>
	/// One instance per type, made the first time Instance is read.
	/// </summary>
	public class Singleton<T> where T : new()
	{
		private static T instance;
		
		public static T Instance
		{
			get
			{
				if (instance == null) { instance = new T(); }
				return instance;
			}
		}
	}
}
