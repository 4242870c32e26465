/*
 * Stand-in for Timberline's dictionary converter DictionaryUpdater.dll, which this machine lacks.
 * UpdateDictionaryFiles() converts nothing and reports success (1).
 */
short UpdateDictionaryFiles(void)
{
	return 1;
}
