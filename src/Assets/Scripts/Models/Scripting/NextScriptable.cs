public interface NextScriptable
{
	void nextScript(ScriptModel caller);
}
