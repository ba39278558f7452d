using System;
using System.Collections.Generic;
using UnityEngine;
using Sellaren.Dragon;

namespace Sellaren
{
	/// <summary>
	/// Owns every menu and the menu stack. The last menu in the stack is the current one: it has
	/// the focus and drives the input bar.
	/// </summary>
	public class MenuManager : Singleton<MenuManager>
	{
		[SerializeField]
		private List<FrontendMenu> m_menuPrefabs = new List<FrontendMenu>();
		[SerializeField]
		private Transform m_menusContainer = null;
		[SerializeField]
		private FrontendMenu m_firstMenu = null;

		private Dictionary<Type, FrontendMenu> m_menus = new Dictionary<Type, FrontendMenu>();
		private List<FrontendMenu> m_menuStack = new List<FrontendMenu>();
		private bool m_poppingAllMenus = false;

		public FrontendMenu CurrentMenu
		{
			get { return m_menuStack.Count > 0 ? m_menuStack[m_menuStack.Count - 1] : null; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Menus placed under the manager are registered as they are; prefabs are created once.
			FrontendMenu[] childMenus = GetComponentsInChildren<FrontendMenu>(true);
			for (int i = 0; i < childMenus.Length; i++)
			{
				RegisterMenu(childMenus[i]);
			}

			Transform container = m_menusContainer != null ? m_menusContainer : transform;
			for (int i = 0; i < m_menuPrefabs.Count; i++)
			{
				if (m_menuPrefabs[i] == null || m_menus.ContainsKey(m_menuPrefabs[i].GetType()))
				{
					continue;
				}

				FrontendMenu menu = Instantiate(m_menuPrefabs[i], container, false);
				menu.name = m_menuPrefabs[i].name;
				RegisterMenu(menu);
			}
		}

		/// <summary>
		/// The scene's first menu, such as the title screen, is opened once every menu has woken.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			if (m_firstMenu != null)
			{
				PushMenu(m_firstMenu.GetType());
			}
		}

		/// <summary>
		/// Only the current menu is updated: a menu under it, such as the HUD under the pause menu,
		/// takes no input until it is on top again.
		/// </summary>
		public override void DoUpdate()
		{
			base.DoUpdate();

			FrontendMenu current = CurrentMenu;
			if (current != null)
			{
				current.DoUpdate();
			}
		}

		public FrontendMenu GetMenu(Type menuType)
		{
			FrontendMenu menu;
			if (m_menus.TryGetValue(menuType, out menu) && menu != null)
			{
				return menu;
			}

			foreach (KeyValuePair<Type, FrontendMenu> entry in m_menus)
			{
				if (entry.Value != null && menuType.IsAssignableFrom(entry.Key))
				{
					return entry.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Puts the menu on top of the stack and opens it. A menu already in the stack is moved to
		/// the top and reopened without the justOpened flag.
		/// </summary>
		public FrontendMenu PushMenu(Type menuType)
		{
			FrontendMenu menu = GetMenu(menuType);
			if (menu == null)
			{
				Debug.LogError("MenuManager: no menu of type " + menuType.Name + " is registered.");
				return null;
			}

			FrontendMenu previousMenu = CurrentMenu;
			bool justOpened = !m_menuStack.Contains(menu);

			if (previousMenu != null && previousMenu != menu)
			{
				previousMenu.OnLostFocus();
			}

			m_menuStack.Remove(menu);
			m_menuStack.Add(menu);

			menu.OpenMenu(justOpened);

			return menu;
		}

		/// <summary>
		/// Takes the top menu off the stack and gives the focus to the menu below it.
		/// </summary>
		public void PopMenu()
		{
			if (m_menuStack.Count == 0)
			{
				return;
			}

			m_menuStack.RemoveAt(m_menuStack.Count - 1);
			OnStackTopRemoved();
		}

		public void PopAllMenus()
		{
			m_poppingAllMenus = true;

			while (m_menuStack.Count > 0)
			{
				FrontendMenu menu = m_menuStack[m_menuStack.Count - 1];
				menu.CloseMenu();

				// A menu whose close does not leave the stack is taken off here.
				if (m_menuStack.Count > 0 && m_menuStack[m_menuStack.Count - 1] == menu)
				{
					m_menuStack.RemoveAt(m_menuStack.Count - 1);
				}
			}

			m_poppingAllMenus = false;
		}

		/// <summary>
		/// Called by a closing menu. Removing a menu below the top leaves the focus where it is.
		/// </summary>
		public void RemoveMenuFromStack(FrontendMenu menu)
		{
			int index = m_menuStack.LastIndexOf(menu);
			if (index < 0)
			{
				return;
			}

			bool wasTop = index == m_menuStack.Count - 1;
			m_menuStack.RemoveAt(index);

			if (wasTop)
			{
				OnStackTopRemoved();
			}
		}

		public bool IsMenuStackTop(Type menuType)
		{
			FrontendMenu currentMenu = CurrentMenu;
			return currentMenu != null && currentMenu.GetType() == menuType;
		}

		public bool IsMenuStackTopAMap()
		{
			return CurrentMenu is TileMapManager;
		}

		public bool IsInMenuStack(Type menuType)
		{
			for (int i = 0; i < m_menuStack.Count; i++)
			{
				if (m_menuStack[i].GetType() == menuType)
				{
					return true;
				}
			}

			return false;
		}

		public void UpdateInputBar()
		{
			FrontendMenu currentMenu = CurrentMenu;
			if (currentMenu != null)
			{
				currentMenu.AddActionsToInputBar();
			}
		}

		/// <summary>
		/// The map of a region lives in the region's scene, so it is registered when the region
		/// is set up instead of being created by the manager.
		/// </summary>
		public void AddTileMapMenu(TileMapManager tileMap)
		{
			RemoveTileMapMenu();
			RegisterMenu(tileMap);
		}

		public void AddCheckpointMapMenu(CheckpointMapManager checkpointMap)
		{
			AddTileMapMenu(checkpointMap);
		}

		public void RemoveTileMapMenu()
		{
			List<Type> mapTypes = new List<Type>();
			foreach (KeyValuePair<Type, FrontendMenu> entry in m_menus)
			{
				if (entry.Value is TileMapManager)
				{
					mapTypes.Add(entry.Key);
				}
			}

			for (int i = 0; i < mapTypes.Count; i++)
			{
				FrontendMenu map = m_menus[mapTypes[i]];
				m_menus.Remove(mapTypes[i]);
				if (map != null)
				{
					RemoveMenuFromStack(map);
				}
			}
		}

		private void RegisterMenu(FrontendMenu menu)
		{
			if (menu == null)
			{
				return;
			}

			m_menus[menu.GetType()] = menu;
			menu.OnMenuInstantiated();
		}

		private void OnStackTopRemoved()
		{
			if (m_poppingAllMenus)
			{
				return;
			}

			FrontendMenu currentMenu = CurrentMenu;
			if (currentMenu != null)
			{
				currentMenu.OnGotFocus();
			}
		}
	}
}
