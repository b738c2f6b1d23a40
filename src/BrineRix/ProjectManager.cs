using UnityEngine;
using System.Collections.Generic;

using System;
using System.IO;

namespace BrineRix
{
	public class ProjectManager : ScriptableObject
	{
#region ProjectManagerSettings
		private const string settingsAssetName = "ProjectManagerSettings";
		private const string settingsPath = "BrineRix/Common/ProjectManager/Resources";
		private const string settingsAssetExtension = ".asset";
	
		/// <summary>
		/// The Project Manager data. Stored in the Resources folder of the project.
		/// The Resources folder must be under a folder named ProjectManager.
		/// </summary>
		[SerializeField] public List<CL_Project> Projects = new List<CL_Project>();
	
		/// <summary>
		/// The code of the current project. Same code as used in directory hierarchy.
		/// </summary>
		[SerializeField] public string currentProjectCode = string.Empty;
		
		/// <summary>
		/// The one and only instance.
		/// </summary>
		private static ProjectManager _instance = null;
	
		/// <summary>
		/// Same lazy load as the settings class: if no asset exists, a new unsaved object is
		/// returned.
		/// </summary>
		public static ProjectManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load(settingsAssetName) as ProjectManager;
					if (_instance == null)
					{
						// If not found, autocreate the asset object.
						_instance = CreateInstance<ProjectManager>();
					}
				}
				return _instance;
			}
		}
		
		/// <summary>
		/// Duplicate codes are not rejected here.
		/// </summary>
		public void addProject(string projectCode, string projectName)
		{
			Projects.Add(new CL_Project(projectCode, projectName));
			dirtyEditor();
		}
		
		public void resetProjects()
		{
			setDefaultProjects();
		}
		
		/// <summary>
		/// Throws on a null code. Example: "My_Proj 1" loses its spaces, becomes lowercase and
		/// loses its underscores, so "myproj1" is appended to the fixed prefix.
		/// </summary>
		public string getBundleIDFromProjectCode(string projectCode)
		{
			return "com.brinerix.speedcam" + projectCode.Replace(" ", String.Empty).ToLower().Replace("_", String.Empty);
		}
		
		public void setCurrentProject(string projectCode)
		{
			currentProjectCode = projectCode;
			dirtyEditor();
		}
		
		public void setCurrentProject(CL_Project project)
		{
			setCurrentProject(project.code);
		}
		
		/// <summary>
		/// With duplicate codes the last match wins. With no match, the result is a new project
		/// with empty code and name, never null.
		/// </summary>
		public CL_Project getProjectFromCode(string projectCode)
		{
			CL_Project project = new CL_Project( string.Empty, string.Empty );
			foreach( CL_Project p in Projects )
			{
				if (p.code == projectCode)
				{
					project = p;
				}
			}
			
			return project;
		}
	
		/// <summary>
		/// Sets the default projects based on the ones directories found in the directory
		/// hierarchy.
		/// </summary>
		private void setDefaultProjects()
		{
			Debug.Log("setDefaultProjects");
			
			List<CL_Project> originalProjects = null;
			
			if ( Projects != null )
			{
				originalProjects = new List<CL_Project>( Projects );
				Projects.Clear();
			}
			
			Projects = new List<CL_Project>();
			// Stays NONE unless some project directory contains a ".Project" marker directory.
			currentProjectCode = CL_Project.NONE.code;
					
			// The path is relative to the working directory; a missing folder throws
			// DirectoryNotFoundException.
			string[] projects = Directory.GetDirectories("Assets/AllProjects");
			foreach( string projectPath in projects )
			{
				Debug.Log("Project found: " + projectPath);
				
				string projectCode = Path.GetFileName(projectPath);
				string projectName = "Project " + projectCode;
				
				CL_Project newProject = new CL_Project(projectCode, projectName);
				
				// Add the project to the list
				Projects.Add(newProject);
				
				// Add the current project to the field
				bool currentProjectFound = Directory.Exists(projectPath + "/.Project");
				// If several directories carry the marker, the last one enumerated wins.
				if (currentProjectFound)
				{
					Debug.Log("Current project found: " + projectCode);
					
					currentProjectCode = projectCode;
				}
			}
			
			dirtyEditor();
		}
#endregion
		
		private static void dirtyEditor()
		{
		}
	}
}
