// The save contract. Each manager that keeps player state writes its part of the
// MainRecord on save and reads it back on load (PersistentData drives both).
public interface RecordWriter
{
	void WriteRecord(MainRecord mainRecord);
	void ReadRecord(MainRecord mainRecord);
}
