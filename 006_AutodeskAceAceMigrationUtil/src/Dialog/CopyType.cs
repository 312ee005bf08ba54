/*
 * Names four copy modes: a database copy, a file copy, and file or category merges.
 */
namespace Autodesk.Ace.AceMigrationUtil.Dialog;

public enum CopyType
{
    DBCopy,
    FileMerge,
    FileCopy,
    CategoryMerge
}
