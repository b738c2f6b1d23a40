namespace BrineRix
{
	/// <summary>
	/// Serializable so Unity can store these inside ProjectManager's Projects list.
	/// </summary>
	[System.Serializable]
	public class CL_Project
	{
		/// <summary>
		/// The Project code used in the Project directory hierarchy.
		/// </summary>
		public string code;
		
		/// <summary>
		/// The Project long name.
		/// </summary>
		public string name;
		
		public CL_Project(string codeString, string nameString)
		{
			code = codeString;
			name = nameString;
		}
		
		/// <summary>
		/// Marks the state with no current project; setDefaultProjects starts from this code.
		/// </summary>
		public static readonly CL_Project NONE = new CL_Project("NONE", "No project selected");
	}
}
