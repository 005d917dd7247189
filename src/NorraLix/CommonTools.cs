/*
 * Prompts the user to pick drawing entities of one DXF type and returns their object IDs. A
 * selection filter on the DXF start code limits picks to that type. The prompt options choose
 * single or multiple selection and set the prompt text. Null is returned on cancel, on a failed
 * prompt, or on any exception, and an exception is also reported in a message box.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Globalization;
using System.Windows.Forms;
using static Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace NorraLix
{
    public static class CommonTools
    {
        public static ObjectId[] ReturnSelectedObjects(Editor acEditor, string dxfName, string selMessage, bool selSingle)
        {
            try
            {
                var typedValueArray = new TypedValue[1];
                // DxfCode.Start matches the entity type name given in dxfName, so only entities of
                // that type can be picked.
                typedValueArray.SetValue(new TypedValue((int)DxfCode.Start, dxfName), 0);

                var selFilter = new SelectionFilter(typedValueArray);
                // AllowDuplicates false keeps an entity from being added twice to the same
                // selection.
                var opts = new PromptSelectionOptions
                {
                    AllowDuplicates = false,
                    SingleOnly = selSingle,
                    MessageForAdding = selMessage
                };

                PromptSelectionResult acSsPrompt;
                object tileMode;
                do
                {
                    acSsPrompt = acEditor.GetSelection(opts, selFilter);
                    tileMode = GetSystemVariable(@"TILEMODE");
                    // In single mode, continue goes to the loop condition, so the prompt repeats
                    // while it fails, is not cancelled and TILEMODE is 0.
                    if (selSingle) continue;
                    // In multiple mode the first prompt ends the method: IDs on OK, null on any
                    // other status, with no retry.
                    if (acSsPrompt.Status == PromptStatus.OK) break;
                    return null;
                } while (acSsPrompt.Status != PromptStatus.OK && acSsPrompt.Status != PromptStatus.Cancel && Convert.ToInt32(tileMode, new NumberFormatInfo()) == 0);

                // Reached in single mode when the loop stops on Cancel, or on a failed prompt
                // while TILEMODE is not 0.
                if (acSsPrompt.Status != PromptStatus.OK) return null;

                return acSsPrompt.Value.GetObjectIds();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(@"Can't get object. " + e.Message, CommonMessages.Lorvarel,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return null;
        }
    }
}
