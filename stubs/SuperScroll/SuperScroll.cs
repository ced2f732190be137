// Stand-in for the SuperScroll list plug-in: the scripts only import its namespace.
namespace SuperScroll
{
	internal class SuperScrollNamespace { }
}
