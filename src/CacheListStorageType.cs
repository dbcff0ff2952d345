/*
 * Declares an enum with exactly two values, DirsFiles and ListFile.
 */
namespace ToolBox
{
  public enum CacheListStorageType { DirsFiles, ListFile };
}
