using System;

namespace GARMEREL.Lib.Api
{
    /// <summary>
    ///  Classe utilizada para configuração do NumericTextBox no Kendo UI(equivalente ao Decimal do Angular)
    /// </summary>
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class DecimalAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// Construtor da classe DecimalAttribute
        /// </summary>
        /// <param name="property">Nome da propriedade</param>
        /// <param name="label">Label do componente</param>
        /// <param name="decimalsLength">Numeros de zeros após virgula</param>
        /// <param name="thousandMaxlength">MaxLength para as casas decimais</param>
        /// <param name="icon">Icone a ser mostrado no interior do componente</param>
        /// <param name="clean">Boolean utilizado para retirar comportamento default de formatação</param>
        /// <param name="locale">Configuração nacionalizacao, ex: pt-BR, en-US</param>
        /// <param name="noAutoComplete">True para nao exibir componente para auto preenchimento da busca</param>
        /// <param name="upperCase">True para exibir o texto em LETRAS MAIÚSCULAS</param>
        /// <param name="minValue">Valor minimo para o NumericTextBox</param>
        /// <param name="maxValue">Valor máximo para o NumericTextBox</param>
        /// <param name="quickfilter">True para exibir o componente na pesquisa rapida</param>
        /// <param name="required">True para determinar que o campo é obrigatorio</param>
        /// <param name="optional">True se o campo é opcional, nesse caso usado apenas para exibir o label com o texto opcional</param>
        /// <param name="help">Texto para ser exibido no help do componente</param>
        /// <param name="disabled">True desabilitar o campo</param>
        /// <param name="placeholder">Texto a ser exibido com uma sugestão dentro do componente</param>
        /// <param name="visible">True para exibir o componente no tela</param>
        /// <param name="key">True se o campo é a chave do formulario</param>
        public DecimalAttribute(
            string property,
            string label,
            int decimalsLength,
            int thousandMaxlength,
            string icon = "",            
            bool clean = false,
            string locale = "",
            bool noAutoComplete = false,
            bool upperCase = false,
            string minValue = null,
            string maxValue = null,
            bool noCurrencyFormat = false,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false)
            : base(ComponentType.Decimal, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            Field.MinValue = minValue;
            Field.MaxValue = maxValue;
            Field.Type = noCurrencyFormat == false ? FieldType.moeda : FieldType.number;
            Field.Icon = icon;
            Field.DecimalsLength = decimalsLength;
            Field.ThousandMaxlength = thousandMaxlength;
            Field.Clean = clean;
            Field.Locale = locale;
            Field.NoAutoComplete = noAutoComplete;
            Field.UpperCase = upperCase;
        }
    }
}
