/*
 * Records one comment or string span found in SQL text: its kind, its start index, and an EndIndex
 * that stays null while the span is open.
 */
namespace GARMEREL.Lib
{
    public class SQLBlock
    {
	    public SQLBlockType BlockType;
	    public int? StartIndex;
	    public int? EndIndex;
	    public SQLBlock SubBlock;

        public static SQLBlock Create(SQLBlockType block, int startIndex, int endIndex = -1)
        {
            SQLBlock obj = new SQLBlock();
            obj.BlockType = block;
            obj.StartIndex = startIndex;
            if (endIndex != -1)
                obj.EndIndex = endIndex;
            return obj;
        }
    }
}
