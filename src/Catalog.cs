/// <summary>
/// The Catalog namespace that the scene-saving and entrance scripts import; the catalogs themselves are the global Catalog_* classes.
/// </summary>
namespace Catalog { }
