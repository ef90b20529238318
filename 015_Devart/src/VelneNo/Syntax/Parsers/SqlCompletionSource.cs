/*
 * Provides SQL code completion over a syntax tree. ResolveSymbol reads the identifier under the
 * cursor. If it has a dot prefix, the prefix is resolved through enclosing clauses to a
 * CompletionItem whose column names are offered. Otherwise the enclosing clause token is returned,
 * and table names are offered. FillCompletion then adds entries to the list according to that
 * result's type. Callers fill the shared tables list through Items(), and every filled list gets
 * the one image list loaded by the constructor.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace VelneNo.Syntax.Parsers
{
	internal class SqlCompletionSource : SyntaxParser
	{
		public SqlCompletionSource(bool caseSensitive, ISyntaxView context) : base(caseSensitive, context)
		{
			this.tables = new ArrayList();
			this.images = new ImageList();
			this.images.ImageSize = new Size(15, 15);
			// If the image stream cannot be loaded, the exception is swallowed and the list keeps
			// no images.
			try
			{
				ResourceManager resourceManager = new ResourceManager(typeof(SqlImageResources));
				this.images.ImageStream = (ImageListStreamer)resourceManager.GetObject("SQLImages.ImageStream");
			}
			catch
			{
			}
			this.images.TransparentColor = DocStrings.q;
		}

		private bool IsIdentifierChar(char ch)
		{
			// The dot counts as part of a word, so a qualified name such as "t.na" comes back
			// whole and is split later.
			return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '_' || ch == '.';
		}

		/// <summary>
		/// Scans left and right from position.X, clamped to the line length, over word characters,
		/// and moves position.X to the word's start. For "select t.na" with X at 11, the word is
		/// "t.na" and X becomes 7. A blank line returns true with an empty word, and a null line
		/// returns false.
		/// </summary>
		private bool GetWordAt(string line, ref string word, ref Point position)
		{
			word = string.Empty;
			if (line != null)
			{
				if (line.Trim() == string.Empty)
				{
					return true;
				}
				int num = Math.Min(line.Length, position.X);
				int end = num;
				for (int i = num - 1; i >= 0; i--)
				{
					if (!this.IsIdentifierChar(line[i]))
					{
						break;
					}
					num = i;
				}
				while (end < line.Length && this.IsIdentifierChar(line[end]))
				{
					end++;
				}
				position = new Point(num, position.Y);
				if (end > num)
				{
					word = line.Substring(num, end - num);
				}
				return end > num;
			}
			return false;
		}

		protected virtual CompletionItem FindItem(string name)
		{
			foreach (object obj in this.tables)
			{
				CompletionItem item = (CompletionItem)obj;
				// Case is ignored unless GetStrict is true, and the first match wins.
				if (string.Compare(item.Name, name, !this.GetStrict()) == 0)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first search that returns the parent of a matching depth-87 child, with the name
		/// compared case-insensitively.
		/// </summary>
		protected virtual ISyntaxToken FindNodeByName(ISyntaxToken node, string name)
		{
			if (node.GetDepth() == 86)
			{
				ISyntaxToken alias = node.FindChildByDepth(87);
				if (alias != null && alias.HasChildren() && alias.GetChildList().GetItem(0).GetDepth() == 80 && string.Compare(alias.GetChildList().GetItem(0).GetText(), name, true) == 0)
				{
					return alias.GetParent();
				}
			}
			if (node.HasChildren())
			{
				foreach (ISyntaxToken child in node.GetChildList())
				{
					ISyntaxToken found = this.FindNodeByName(child, name);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the nearest enclosing kind-5 clause, then climbs to the next kind-49 clause
		/// above it and repeats, so inner scopes are tried before outer ones.
		/// </summary>
		protected virtual ISyntaxToken FindScopedNode(ISyntaxToken node, string name)
		{
			while (node != null)
			{
				node = this.FindClause(node, 5);
				if (node == null)
				{
					break;
				}
				ISyntaxToken found = this.FindNodeByName(node, name);
				if (found != null)
				{
					return found;
				}
				node = this.FindClause(node.GetParent(), 49);
			}
			return null;
		}

		/// <summary>
		/// Kind 0 accepts any of the six clause types. Any other kind needs an exact depth match.
		/// </summary>
		protected virtual ISyntaxToken FindClause(ISyntaxToken node, int kind)
		{
			while (node != null)
			{
				switch ((MsSqlNodeType)node.GetDepth())
				{
				case MsSqlNodeType.SelectQuery:
				case MsSqlNodeType.WhereStatement:
				case MsSqlNodeType.FromStatement:
				case MsSqlNodeType.HavingStatement:
				case MsSqlNodeType.OrderbyStatement:
				case MsSqlNodeType.GroupbyStatement:
					if (kind == 0 || kind == node.GetDepth())
					{
						return node;
					}
					break;
				}
				node = node.GetParent();
			}
			return null;
		}

		protected virtual void AddItemNames(CompletionItem item, INodeList list)
		{
			foreach (object obj in item.Items)
			{
				string text = (string)obj;
				INode listItem = list.CanEdit();
				listItem.SetChildIndex(1);
				listItem.set_Name(text);
			}
		}

		protected virtual void AddTableNames(INodeList list)
		{
			foreach (object obj in this.tables)
			{
				CompletionItem item = (CompletionItem)obj;
				INode listItem = list.CanEdit();
				listItem.set_Name(item.Name);
				listItem.SetChildIndex(0);
			}
		}

		public override object ResolveSymbol(string line, ISyntaxToken node, ref string name, ref Point position, ref Point endPosition, out ParseFlags flags)
		{
			string empty = string.Empty;
			Point start = position;
			if (this.GetWordAt(line, ref empty, ref start) && empty != string.Empty)
			{
				flags = ParseFlags.c;
				int num = empty.IndexOf('.');
				if (num >= 0)
				{
					// In "t.na" with the cursor at 11, name becomes "na", "t" is resolved, and X
					// moves to 9, just past the dot.
					if (position.X >= start.X + num)
					{
						name = empty.Substring(num + 1);
						empty = empty.Substring(0, num);
						ISyntaxToken scoped = this.FindScopedNode(node, empty);
						if (scoped != null)
						{
							empty = scoped.GetText();
						}
						position = start;
						position.X = start.X + num + 1;
						return this.FindItem(empty);
					}
					// When the cursor is before the dot, only the prefix becomes the name.
					name = empty.Substring(0, num);
				}
				position = start;
			}
			flags = ParseFlags.b;
			// A clause is returned only when there is a name or the cursor sits at the line end or
			// on whitespace, and then table names are offered.
			if (name != string.Empty || position.X >= line.Length || line[position.X] == ' ' || line[position.X] == '\t')
			{
				return this.FindClause(node, 0);
			}
			return null;
		}

		public override void FillCompletion(ISyntaxToken node, Point position, INodeList list, object target, string name, ParseFlags flags, ref int index)
		{
			if (target is ISyntaxToken)
			{
				this.AddTableNames(list);
			}
			else if (target is CompletionItem)
			{
				this.AddItemNames((CompletionItem)target, list);
			}
			((ISyntaxCollection)list).Images(this.images);
		}

		public ArrayList Items()
		{
			// Returns the live list, and FindItem casts every element to CompletionItem.
			return this.tables;
		}

		private ImageList images;

		// The tables offered for completion, each with its column names.
		private ArrayList tables;
	}
}
