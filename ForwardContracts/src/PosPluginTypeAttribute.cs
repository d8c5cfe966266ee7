using System;

namespace ForwardContracts
{
	/// <summary>
	/// Names the plug-in that an assembly carries and the class that implements it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class PosPluginTypeAttribute : Attribute
	{
		public PosPluginTypeAttribute(string name, Type type)
		{
			Name = name;
			Type = type;
		}

		public string Name { get; private set; }

		public Type Type { get; private set; }
	}
}
