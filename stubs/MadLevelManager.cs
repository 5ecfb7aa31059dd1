// Stand-in for the level manager asset (MadLevelManager): the level list of Resources/levels.txt
// (a line a level: name|type|scene|group|arguments[|extension scene]), loading levels by name or
// in group order, and the level profile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace MadLevelManager
{
	public static class MadLevel
	{
		public enum Type { Other, Level }

		public static string arguments = "";
		public static string currentLevelName;
		public static MadLevelConfiguration activeConfiguration =
			new MadLevelConfiguration(Path.Combine(AppContext.BaseDirectory, "Resources", "levels.txt"));

		static MadLevelConfiguration.Level current => activeConfiguration.FindLevelByName(currentLevelName);

		public static string currentGroupName => activeConfiguration.groups.Find(g => g.id == current?.groupId)?.name;
		public static bool hasExtension => current?.extension != null;

		public static bool CanContinue() => hasExtension && Engine.loadedScene != current.extension;

		public static void Continue() => Application.LoadLevel(current.extension);

		/// <summary>
		/// The following level of the current level's group and of this type, by order.
		/// </summary>
		static MadLevelConfiguration.Level NextInGroup(Type type) =>
			activeConfiguration.levels.Where(l => l.groupId == current?.groupId && l.type == type && l.order > current.order)
				.OrderBy(l => l.order).FirstOrDefault();

		public static bool HasNextInGroup(Type type) => NextInGroup(type) != null;

		public static void LoadNextInGroup(Type type) => Load(NextInGroup(type));

		public static void LoadLevelByName(string name)
		{
			var level = activeConfiguration.FindLevelByName(name);
			if (level == null)
				Debug.LogError("no level named " + name);
			else
				Load(level);
		}

		static void Load(MadLevelConfiguration.Level level)
		{
			currentLevelName = level.name;
			arguments = level.arguments;
			Application.LoadLevel(level.sceneName);
		}
	}

	public class MadLevelConfiguration
	{
		public class Group
		{
			public int id;
			public string name;
		}

		public class Level
		{
			public string name, sceneName, arguments, extension;
			public int groupId, order;
			public MadLevel.Type type;
		}

		public List<Level> levels = new List<Level>();
		public List<Group> groups = new List<Group>();

		public MadLevelConfiguration(string path)
		{
			foreach (var field in File.ReadAllLines(path).Select(line => line.Split('|')))
			{
				var group = FindGroupByName(field[3]);
				if (group == null)
					groups.Add(group = new Group { id = groups.Count, name = field[3] });
				levels.Add(new Level
				{
					name = field[0], type = Enum.Parse<MadLevel.Type>(field[1]), sceneName = field[2], groupId = group.id,
					arguments = field[4], extension = field.Length > 5 ? field[5] : null, order = levels.Count,
				});
			}
		}

		public Level FindLevelByName(string name) => levels.Find(l => l.name == name);

		public Group FindGroupByName(string name) => groups.Find(g => g.name == name);
	}

	public static class MadLevelProfile
	{
		static HashSet<string> completedLevels = new HashSet<string>();

		public static void SetCompleted(string levelName, bool completed)
		{
			if (completed)
				completedLevels.Add(levelName);
			else
				completedLevels.Remove(levelName);
		}

		public static bool IsCompleted(string levelName) => completedLevels.Contains(levelName);
	}
}
