/*
 * Finds comment and string-literal spans in SQL text by reacting to token matches. Each subclass
 * holds its start and end token. Given the most recent block and a match index, it opens a new
 * SQLBlock and returns it, or closes an open block by setting EndIndex. When the match falls
 * inside another open span, it returns null and changes nothing, so quotes in comments and comment
 * markers in strings stay plain text.
 */
using GARMEREL.Lib.Properties;
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib
{
    public abstract class SQLBlockType
    {
        public string StartToken;
        public string EndToken;

        public abstract SQLBlock ProcessStartToken(SQLBlock lastBlock, int matchIndex);

        public abstract SQLBlock ProcessEndToken(SQLBlock lastBlock, int matchIndex);

        /// <summary>
        /// Compares runtime types exactly, so a subclass of a listed type does not count. A null
        /// block or an empty type list gives false.
        /// </summary>
        public static bool IsBlockOpen(SQLBlock block, List<System.Type> types)
        {
            if (block == null)
                return false;

            foreach (System.Type t in types)
            {
                if (!block.EndIndex.HasValue && (block.BlockType.GetType() == t))
                    return true;
            }
            return false;
        }
    }

    public class CommentSQLBlockType : SQLBlockType
    {
        public CommentSQLBlockType()
        {
            this.StartToken = "/*";
            this.EndToken = "*/";
        }

        public override SQLBlock ProcessStartToken(SQLBlock lastBlock, int matchIndex)
        {
            if (IsBlockOpen(lastBlock, new List<Type>() { typeof(StringSQLType), typeof(CommentSQLRowType) }))
                return null;

            if (lastBlock == null || !IsBlockOpen(lastBlock, new List<Type>() { typeof(CommentSQLBlockType) }))
            {
                return SQLBlock.Create(new CommentSQLBlockType(), matchIndex);
            }
            else
            {
                if (lastBlock == null || IsBlockOpen(lastBlock, new List<Type>() { typeof(CommentSQLBlockType) }))
                {
                    return null;
                }
                else
                {
                    SQLBlock subBlock = SQLBlock.Create(new CommentSQLBlockType(), matchIndex);
                    SQLBlock latestChild = GetLatestChild(lastBlock);
                    latestChild.SubBlock = subBlock;
                    return null;
                }
            }
        }

        public override SQLBlock ProcessEndToken(SQLBlock lastBlock, int matchIndex)
        {
            if (IsBlockOpen(lastBlock, new List<Type>() { typeof(StringSQLType), typeof(CommentSQLRowType) }))
                return null;

            if (lastBlock == null || !IsBlockOpen(lastBlock, new List<Type>() { typeof(CommentSQLBlockType) }))
            {
                throw new ApplicationException(String.Format(Resources.SLibErroNaoHaNenhumComentarioAberto, matchIndex));
            }
            else
            {
                SQLBlock latestOpenChild = GetLatestOpenChild(lastBlock);
                latestOpenChild.EndIndex = matchIndex + 1;
        }
            return null;
        }

        /// <summary>
        /// Returns the input itself when it has no open sub-block, and null when given null.
        /// </summary>
        private SQLBlock GetLatestOpenChild(SQLBlock block)
        {
            for (; block != null && block.SubBlock != null && block.SubBlock.EndIndex == null; block = block.SubBlock) ;

            return block;
        }

        /// <summary>
        /// Returns the last block in the SubBlock chain, whether it is open or closed.
        /// </summary>
        private SQLBlock GetLatestChild(SQLBlock block)
        {
            for (; block != null && block.SubBlock != null; block = block.SubBlock) ;

            return block;
        }
    }

    public class CommentSQLRowType : SQLBlockType
    {
        public CommentSQLRowType()
        {
            this.StartToken = "--";
            this.EndToken = "\n";
        }

        public override SQLBlock ProcessStartToken(SQLBlock lastBlock, int matchIndex)
        {
            // "--" is ignored inside a string, inside a block comment, or when a line comment is
            // already open.
            if (IsBlockOpen(lastBlock, new List<Type>() { typeof(StringSQLType), typeof(CommentSQLBlockType), typeof(CommentSQLRowType) }))
                return null;

            return SQLBlock.Create(new CommentSQLRowType(), matchIndex);
        }

        public override SQLBlock ProcessEndToken(SQLBlock lastBlock, int matchIndex)
        {
            if (IsBlockOpen(lastBlock, new List<Type>() { typeof(StringSQLType), typeof(CommentSQLBlockType) }))
                return null;

            if (lastBlock == null || !IsBlockOpen(lastBlock, new List<Type>() { typeof(CommentSQLRowType) }))
                return null;

            lastBlock.EndIndex = matchIndex;
            return null;
        }
    }

    public class StringSQLType : SQLBlockType
    {
        public StringSQLType()
        {
            this.StartToken = @"'";
            this.EndToken = @"'";
        }

        public override SQLBlock ProcessEndToken(SQLBlock lastBlock, int matchIndex)
        {
            return ProcessToken(lastBlock, matchIndex);
        }

        public override SQLBlock ProcessStartToken(SQLBlock lastBlock, int matchIndex)
        {
            return ProcessToken(lastBlock, matchIndex);
        }

        /// <summary>
        /// The same quote character both opens and closes a string, so the open state decides which
        /// happens: with no open string a quote starts one, otherwise it ends the open string at
        /// the quote's index. For 'it''s', quotes at 0, 3, 4 and 6 give two blocks, 0 to 3 and 4 to
        /// 6, when each returned block is passed back as lastBlock.
        /// </summary>
        public SQLBlock ProcessToken(SQLBlock lastBlock, int matchIndex)
        {
            if (IsBlockOpen(lastBlock, new List<Type>() { typeof(CommentSQLBlockType), typeof(CommentSQLRowType) }))
                return null;

            if (lastBlock == null || !IsBlockOpen(lastBlock, new List<Type>() { typeof(StringSQLType) }))
            {
                SQLBlock block = SQLBlock.Create(new StringSQLType(), matchIndex);
                return block;
            }

            lastBlock.EndIndex = matchIndex;
            return null;
        }
    }
}
