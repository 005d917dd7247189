/*
 * Builds and edits a WinForms TreeView of folders and contours, and manages a TextBox hint.
 * Folders with ParentId 0 become root nodes, and deeper folders are attached recursively by
 * matching ParentId to a parent's Id. Contours hang under the folder whose Id equals their
 * FolderId, and FolderId 0 puts them at the root. Each contour node keeps its Contour in Tag,
 * takes its text color from Color and its icon from ContourType. Later edits place new contours by
 * the current selection, and GetNewNodeName picks a title that does not clash with the target
 * siblings.
 */
using ObnoLin.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TreeBuilders
{
    class ContourTreeHelper
    {
        /// <summary>
        /// Создание дочернего узла документами для АГС.
        /// </summary>
        internal static List<TreeNode> CreateContourNodes(IEnumerable<Contour> contours, ContextMenuStrip cmContours = null)
        {
            // Returns detached nodes, and the caller attaches them. Color.FromArgb(int) reads
            // Color as packed ARGB, so 0xFF0075C7 gives opaque (0, 117, 199), and an alpha byte of
            // 0 gives invisible text.
            var nodes = new List<TreeNode>();

            foreach (var contour in contours)
            {
                // ContourType 1 selects the polyline icon, and any other value, including 0,
                // selects hatch. These keys must exist in the tree's ImageList.
                string iconName = contour.ContourType == 1 ? "Polyline16x16.ico" : "Hatch16x16.ico";
                nodes.Add(new TreeNode
                {
                    Text = contour.Title,
                    Tag = contour,
                    ForeColor = Color.FromArgb(contour.Color),
                    ContextMenuStrip = cmContours,
                    ImageKey = iconName,
                    SelectedImageKey = iconName
                });
            }
            return nodes;
        }

        /// <summary>
        /// Заполнение TreeView документами
        /// </summary>
        internal static void AddContourNodes(TreeView treeView, List<Contour> contours, ContextMenuStrip cmContours = null)
        {
            // Builds nodes the same way as CreateContourNodes, but puts them straight into the
            // tree's root collection.
            var nodes = new List<TreeNode>();

            foreach (var contour in contours)
            {
                string iconName = contour.ContourType == 1 ? "Polyline16x16.ico" : "Hatch16x16.ico";
                nodes.Add(new TreeNode
                {
                    Text = contour.Title,
                    Tag = contour,
                    ForeColor = Color.FromArgb(contour.Color),
                    ContextMenuStrip = cmContours,
                    ImageKey = iconName,
                    SelectedImageKey = iconName
                });
            }
            treeView.Nodes.AddRange(nodes.ToArray());
        }

        /// <summary>
        /// Добавление на дерево папки.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="folder"></param>
        internal static TreeNode AddFolderNode(TreeView tree, Folder folder, TreeNode node, ContextMenuStrip cmFolder)
        {
            // The node parameter is read only for nested folders, so it must then be the parent
            // folder's node or the Add call throws.
            TreeNode nodeNew = new TreeNode
            {
                Text = folder.Title,
                Tag = folder,
                ContextMenuStrip = cmFolder,
                ImageKey = "fFolder16x16.ico",
                SelectedImageKey = "fFolderOpen16x16.ico"
            };

            if (folder.ParentId == 0)
            {
                tree.Nodes.Add(nodeNew);
            }
            else
            {
                node.Nodes.Add(nodeNew);
            }
            return nodeNew;
        }

        /// <summary>
        /// Заполнение дерева данными.
        /// </summary>
        internal static void BuildTree(
            TreeView tree,
            List<Folder> folders,
            List<Contour> contours,
            ContextMenuStrip cmFolder,
            ContextMenuStrip cmContours)
        {
            // добавление папок на первом уровне
            var nodesFirstLevel = new List<TreeNode>();
            // This query is lazy and is enumerated once by the foreach below.
            var parentFolders = folders.Where(w => w.ParentId == 0);
            // Materialized once and handed down the whole recursion, so every level filters the
            // same list.
            var nestedFolders = folders.Where(w => w.ParentId != 0).ToList();
            foreach (var item in parentFolders)
            {
                var folderNode = new TreeNode
                {
                    Text = item.Title,
                    Tag = item,
                    ContextMenuStrip = cmFolder,
                    ImageKey = "fFolder16x16.ico",
                    SelectedImageKey = "fFolderOpen16x16.ico"
                };
                // Subfolders go in before the contours, so a root folder lists its subfolders
                // first and its contours after them.
                FillChildrenNodes(item.Id, folderNode, nestedFolders, cmFolder, contours, cmContours);

                // Контуры вложенные в папку
                var contourNodes = CreateContourNodes(contours.Where(w => w.FolderId == item.Id), cmContours);
                folderNode.Nodes.AddRange(contourNodes.ToArray());
                nodesFirstLevel.Add(folderNode);
            }
            // Root folders come first, and contours with FolderId 0 are appended after them.
            tree.Nodes.AddRange(nodesFirstLevel.ToArray());
            AddContourNodes(tree, contours.Where(w => w.FolderId == 0).ToList(), cmContours);
        }

        /// <summary>
        /// Добавляем вложенные папки
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="node"></param>
        /// <param name="folders"></param>
        private static void FillChildrenNodes(
            int parentId,
            TreeNode node,
            List<Folder> folders,
            ContextMenuStrip cmFolder,
            List<Contour> contours,
            ContextMenuStrip cmContours)
        {
            // Each call rescans the whole list for direct children. A folder whose ParentId chain
            // never reaches a root folder is never shown. A contour whose FolderId matches no
            // shown folder and is not 0 is never shown either.
            var items = folders.Where(f => f.ParentId == parentId).ToArray();
            if (items.Length == 0)
            {
                return;
            }
            foreach (var item in items)
            {
                var childNode = new TreeNode
                {
                    Text = item.Title,
                    Tag = item,
                    ContextMenuStrip = cmFolder,
                    ImageKey = "fFolder16x16.ico",
                    SelectedImageKey = "fFolderOpen16x16.ico"
                };
                // Контуры вложенные в папку
                var contourNodes = CreateContourNodes(contours.Where(w => w.FolderId == item.Id), cmContours);
                childNode.Nodes.AddRange(contourNodes.ToArray());
                node.Nodes.Add(childNode);
                FillChildrenNodes(item.Id, childNode, folders, cmFolder, contours, cmContours);
            }
        }

        /// <summary>
        ///Добавление документа на дерево
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="contour"></param>
        /// <returns></returns>
        internal static TreeNode AddContourToSelectedFolder(TreeView treeView, Contour contour, ContextMenuStrip cmContours)
        {
            var nodeParent = new TreeNode();
            var iconName = contour.ContourType == 1 ? "Polyline16x16.ico" : "Hatch16x16.ico";
            var contourTreeNode = new TreeNode
            {
                Text = contour.Title,
                Tag = contour,
                ForeColor = Color.FromArgb(contour.Color),
                ContextMenuStrip = cmContours,
                ImageKey = iconName,
                SelectedImageKey = iconName
            };

            // A selected folder takes the contour as its child, and a selected node inside a
            // folder gets it as a sibling. A selected root contour has a null Parent and so leaves
            // the placeholder in place.
            if (treeView.SelectedNode?.Tag is Folder) nodeParent = treeView.SelectedNode;
            else if (treeView.SelectedNode?.Parent?.Tag is Folder) nodeParent = treeView.SelectedNode.Parent;

            if (nodeParent.TreeView == null) treeView.Nodes.Add(contourTreeNode);
            else nodeParent.Nodes.Add(contourTreeNode);
            return contourTreeNode;
        }

        /// <summary>
        /// Удаляем текст.
        /// </summary>
        internal static void RemoveText(TextBox textBox)
        {
            // The hint style is applied but the text is emptied, so the box looks gray and italic
            // with nothing in it.
            ApplyPlaceholderStyle(textBox, true);
            textBox.Text = string.Empty;
        }

        /// <summary>
        /// Проверка TextBox на пустое значение.
        /// </summary>
        internal static void CheckTextBox(TextBox textBox)
        {
            // Empty text and the exact hint string count as no input. Any other text gets the
            // normal style back.
            if (string.IsNullOrEmpty(textBox.Text) || textBox.Text == "Внешний ИД")
            {
                RemoveText(textBox);
                // Puts the caret at the start of the now empty box.
                textBox.SelectionStart = 0;
            }
            else
            {
                ApplyPlaceholderStyle(textBox, false);
            }
        }

        /// <summary>
        /// Изменение веса текста.
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="gray"></param>
        internal static void ApplyPlaceholderStyle(TextBox textBox, bool gray)
        {
            if (gray)
            {
                // Builds a new italic Font from TextBox's default name and size on each call.
                textBox.Font = new System.Drawing.Font(System.Windows.Forms.TextBox.DefaultFont.Name, System.Windows.Forms.TextBox.DefaultFont.Size, System.Drawing.FontStyle.Italic);
                textBox.ForeColor = Color.DarkGray;
            }
            else
            {
                // Restores the shared default font and color rather than the ones the box had
                // before.
                textBox.Font = System.Windows.Forms.TextBox.DefaultFont;
                textBox.ForeColor = System.Windows.Forms.TextBox.DefaultForeColor;
            }
        }

        /// <summary>
        /// Проверка TextBox на наличие текста, отображение.
        /// </summary>
        internal static void ClearPlaceholder(TextBox textBox)
        {
            // Only the exact hint text is cleared, so typed text is never touched.
            if (textBox.Text == "Внешний ИД")
            {
                textBox.Text = string.Empty;
                ApplyPlaceholderStyle(textBox, false);
            }
        }

        /// <summary>
        /// Возврат подсказки в пустой TextBox.
        /// </summary>
        internal static void RestorePlaceholder(TextBox textBox)
        {
            // The counterpart of ClearPlaceholder: only an empty box gets the hint back.
            if (!string.IsNullOrEmpty(textBox.Text))
                return;

            // The hint style is set before the hint text, so the hint never shows in the normal
            // style.
            ApplyPlaceholderStyle(textBox, true);
            textBox.Text = "Внешний ИД";
        }

        /// <summary>
        /// Добавление контура на дерево.
        /// </summary>
        internal static TreeNode AddContour(TreeView tree, Contour contour, ContextMenuStrip cmContours)
        {
            string iconName = contour.ContourType == 1 ? "Polyline16x16.ico" : "Hatch16x16.ico";
            var node = new TreeNode
            {
                Text = contour.Title,
                Tag = contour,
                ForeColor = Color.FromArgb(contour.Color),
                ContextMenuStrip = cmContours,
                ImageKey = iconName,
                SelectedImageKey = iconName,
            };

            // FolderId 0 sends the node to the root whatever is selected.
            if (contour.FolderId == 0)
            {
                tree.Nodes.Add(node);
            }
            else
            {
                // For a nonzero FolderId, placement follows the current selection rather than
                // FolderId. The node becomes a sibling of a selected contour or a child of a
                // selected folder, and otherwise goes to the root.
                if (tree.SelectedNode?.Tag is Contour)
                {
                    // A selected root-level contour has a null Parent, so the node goes to the root.
                    (tree.SelectedNode.Parent?.Nodes ?? tree.Nodes).Add(node);
                    return node;
                }
                if (tree.SelectedNode?.Tag is Folder)
                {
                    tree.SelectedNode.Nodes.Add(node);
                }
                else
                {
                    tree.Nodes.Add(node);
                }
            }
            return node;
        }

        /// <summary>
        /// Добавление пазвания иконки к узлу.
        /// </summary>
        /// <param name="node"></param>
        public static void UpdateNodeAppearance(TreeNode node, Contour contour)
        {
            // Refreshes the icon and color after a contour is edited. The node's Text is left as
            // it was.
            node.ImageKey = GetIconName(contour.ContourType);
            node.SelectedImageKey = GetIconName(contour.ContourType);
            node.ForeColor = Color.FromArgb(contour.Color);
        }

        /// <summary>
        ///Формирование имени файла иконки
        /// </summary>
        private static string GetIconName(int contourType)
        {
            return contourType == 1 ? "Polyline16x16.ico" : "Hatch16x16.ico";
        }

        /// <summary>
        /// Формирование имени контура из даты  и времени.
        /// </summary>
        internal static string GetNewNodeName(TreeView treeView, bool dateInName)
        {
            // The name comes from the current time in Russian culture formatting, and it is not
            // checked for clashes with existing names.
            if (dateInName)
            {
                return "Контур " + DateTime.Now.ToString(new CultureInfo("ru-RU"));
            }

            TreeNodeCollection siblings;
            // Picks the collection the new contour will sit in: the selected folder's children, or
            // else the selected node's siblings, with the root used when nothing is selected or
            // the selection is at root level.
            if (treeView.SelectedNode?.Tag is Folder)
            {
                siblings = treeView.SelectedNode.Nodes;
            }
            else
            {
                siblings = treeView?.SelectedNode?.Parent == null ? treeView.Nodes : treeView.SelectedNode.Parent.Nodes;
            }

            return GetNewName(siblings, "Контур");
        }

        private static string GetNewName(TreeNodeCollection siblings, string name)
        {
            // добавление к имени индекса
            int count = 1;
            bool result;
            string newName;
            do
            {
                // Tries "Контур 1", "Контур 2" and so on. If the siblings hold "Контур 1" and
                // "Контур 3", then 1 is taken and 2 is free, so "Контур 2" is returned.
                newName = string.Format("{0} {1}", name, count++);
                // сравнение возможных названий с существующими на дереве
                result = siblings.Cast<TreeNode>().Any(node => node.Text == newName);
            } while (result);
            // Only direct siblings are compared, by exact case-sensitive text, so the same name
            // may still appear elsewhere in the tree.
            return newName;
        }
    }
}
