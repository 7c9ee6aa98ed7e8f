/*
 * Contracts for the navigation tree: a node with id, name, path, parent folder names, children and
 * a view reference giving the view type and data path that open it, plus child filtering and
 * counting, and a way to obtain a node from anything that holds one.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model;

namespace Belnevan.Client.Common
{
	public interface IViewReference
	{
		Type ViewType { get; }
		string DataPath { get; }
		string Name { get; }
		string Tag { get; }
	}

	public interface INavigationElement
	{
		int Id { get;}
		string Name { get; set; }
		string Path { get; }
		IEnumerable<string> ParentFolderNames { get; }
		IEnumerable<INavigationElement> Children { get; }
		IViewReference ViewReference { get;}
		DataObjectType DataObjectType { get; }
		bool IsDragging { get; }
		RPToken Token { get; }

		void SetFilter(String filter);
		void ClearFilter();
		int ChildrenCount { get; }
		bool ShowCounter { get; }
	}

	public interface IContainsNavigationElement
	{
		INavigationElement GetElement();
	}
}
