using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib
{
    public class SQLBlockParser
    {
        private List<SQLBlockType> SearcheableBlocks;

        #region Constructors
        public SQLBlockParser()
            : this(new List<SQLBlockType>() { })
        { }

        /// <summary>
        /// Initializes the SQLBlockParser with blocks types
        /// </summary>
        /// <param name="blockTypes">Blocks types that can be searched</param>
        public SQLBlockParser(List<SQLBlockType> blockTypes)
        {
            SearcheableBlocks = blockTypes;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Remove the blocks from a string, each block has a start position and end position
        /// </summary>
        /// <param name="command">Command that has the blocks to be removed</param>
        /// <param name="commandBlocks">Blocks to be removed from the command</param>
        /// <param name="blockTypes">Types of blocks that will be removed from the command</param>
        /// <returns>String replaced with following the restrictions</returns>
        public string RemoveBlocks(string command, List<SQLBlock> commandBlocks, List<System.Type> blockTypes)
        {
            //Do it backwards to avoid change the index of the other blocks when removing the current block
            for (int i = commandBlocks.Count - 1; i >= 0; i--)
            {
                SQLBlock block = commandBlocks[i];
                foreach (System.Type type in blockTypes)
                {
                    if (block.BlockType.GetType() == type)
                    {
                        command = command.Remove(block.StartIndex.Value, (block.EndIndex ?? command.Length - 1) - block.StartIndex.Value + 1);
                        break;
                    }
                }
            }
            return command;
        }

        /// <summary>
        /// Gets the blocks contained in the command that match to the block types.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public List<SQLBlock> GetCommandBlocks(string command)
        {
            List<SQLBlock> commandBlocks = new List<SQLBlock>();
            int countCommentSubBlocks = 0;
            MatchCollection matches = Regex.Matches(command, GetTokensRegex(SearcheableBlocks));
            foreach (Match m in matches)
            {
                SQLBlock lastBlock = commandBlocks.Count > 0 ? commandBlocks.Last() : null;
                foreach (SQLBlockType blockType in SearcheableBlocks)
                {
                    if (m.Value == blockType.StartToken)
                    {
                        SQLBlock block = blockType.ProcessStartToken(lastBlock, m.Index);
                        if (block != null)
                        {
                            commandBlocks.Add(block);
                        }
                        else if (blockType is CommentSQLBlockType && lastBlock != null && lastBlock.BlockType is CommentSQLBlockType && !lastBlock.EndIndex.HasValue)
                        {
                            countCommentSubBlocks++;
                        }
                        break;
                    }
                    else if (m.Value == blockType.EndToken)
                    {
                        if (blockType is CommentSQLBlockType && countCommentSubBlocks > 0)
                        {
                            countCommentSubBlocks--;
                        }
                        else
                        {

                            SQLBlock block = blockType.ProcessEndToken(lastBlock, m.Index);
                            if (block != null)
                            {
                                commandBlocks.Add(block);
                            }
                        }
                        break;
                    }
                }
            }
            return commandBlocks;
        }

        /// <summary>
        /// Joins the tokens with an alternation between each token ( | ) as like this (token1 | token2 | token3)
        /// </summary>
        /// <param name="tokens"></param>
        /// <returns></returns>
        private static string GetTokensRegex(List<SQLBlockType> tokens)
        {
            List<string> joinedTokens = new List<string>();
            //Get the unique tokens and joins the start and end tokens into a string array
            foreach (SQLBlockType token in tokens)
            {
                if (!joinedTokens.Contains(token.StartToken))
                {
                    joinedTokens.Add(token.StartToken);
                }
                if (!joinedTokens.Contains(token.EndToken))
                {
                    joinedTokens.Add(token.EndToken);
                }
            }
            if (joinedTokens.Count == 0)
            {
                return "(?!)";
            }
            string exp = "(";
            foreach (string token in joinedTokens)
            {
                exp += "(" + token + ")|";
            }
            exp = exp.Remove(exp.Length - 1);
            exp += ")";
            exp = EscapeRegexSpecialCharacteres(exp);
            return exp;
        }

        /// <summary>
        /// Inserts a backslash (\) before special characters
        /// </summary>
        /// <param name="regex"></param>
        /// <returns></returns>
        private static string EscapeRegexSpecialCharacteres(string regex)
        {
            regex = regex.Replace("*", @"\*");
            regex = regex.Replace(".", @"\.");
            regex = regex.Replace("\n", @"\n");
            return regex;
        }

        #endregion
    }
}
