// Placeholder: the builder of the MapGeneratorTest scene; its own helper replaces this file.
public static class RunScene
{
	public static void Build() { }
}
