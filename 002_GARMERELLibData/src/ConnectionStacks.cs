namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Controle das conexões abertas por pilha de chamada (StackID do DbServices): quantas conexões
    /// a mesma pilha mantém abertas e o texto da pilha, para diagnosticar vazamentos do pool.
    /// </summary>
    internal struct ConnectionStacks
    {
        public int Count;
        public string Stack;
    }
}
