/*
 * XML templates for the transaction documents, filled by sendXml with string.Format so each {n}
 * placeholder takes an already escaped field value. Any literal brace added to a template must be
 * doubled, or Format will throw.
 */
namespace ScheidtBachmannPlugin
{
    public class SBPackets
    {
        /// <summary>
        /// Shares its eleven-argument layout with Function7, since both are filled by the same
        /// Format call.
        /// </summary>
        public const string Function1 = @"
<TransactionBlock>
   	<FunctionNumber>1</FunctionNumber>
    <FunctionName>Регистрация артикула</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>    
	<POSNr>{2}</POSNr>
    <SequenceNo>{3}</SequenceNo>
	<ReceiptNo>{4}</ReceiptNo> 
	<ArticleID>{5}</ArticleID>
	<ArticleClassID>{6}</ArticleClassID>
	<Amount>{7}</Amount>
	<Quantity>{8}</Quantity>
	<FuelingPointNo>{9}</FuelingPointNo>
	<Text>{10}</Text>
</TransactionBlock>";

        /// <summary>
        /// Shares its ten-argument layout with Function3; SpecialText may be empty when the frame
        /// had no 04 block.
        /// </summary>
        public const string Function2 = @"
<TransactionBlock>
   	<FunctionNumber>2</FunctionNumber>
    <FunctionName>Регистрация блока продажи</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<POSNr>{2}</POSNr>
    <SequenceNo>{3}</SequenceNo>
	<ReceiptNo>{4}</ReceiptNo> 
	<ArticleID>{5}</ArticleID>
	<ArticleClassID>{6}</ArticleClassID>
	<Amount>{7}</Amount>
	<Text>{8}</Text>
    <SpecialText>{9}</SpecialText>
</TransactionBlock>";

		public const string Function3 = @"
<TransactionBlock>
   	<FunctionNumber>3</FunctionNumber>
    <FunctionName>Возврат</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<POSNr>{2}</POSNr>
    <SequenceNo>{3}</SequenceNo>
	<ReceiptNo>{4}</ReceiptNo> 
	<ArticleID>{5}</ArticleID>
	<ArticleClassID>{6}</ArticleClassID>
	<Amount>{7}</Amount>
	<Text>{8}</Text>
    <SpecialText>{9}</SpecialText>
</TransactionBlock>";

		/// <summary>
		/// Function4, Function5 and Function6 take the same three arguments and differ only in
		/// number and name, chosen by fuelling status 01, 02 or 03.
		/// </summary>
		public const string Function4 = @"
<TransactionBlock>
   	<FunctionNumber>4</FunctionNumber>
    <FunctionName>Начало заправки</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<FuelingPointNo>{2}</FuelingPointNo>
</TransactionBlock>";

		public const string Function5 = @"
<TransactionBlock>
   	<FunctionNumber>5</FunctionNumber>
    <FunctionName>Конец заправки</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<FuelingPointNo>{2}</FuelingPointNo>
</TransactionBlock>";

		public const string Function6 = @"
<TransactionBlock>
   	<FunctionNumber>6</FunctionNumber>
    <FunctionName>Освобождение колонки</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<FuelingPointNo>{2}</FuelingPointNo>
</TransactionBlock>";

		public const string Function7 = @"
<TransactionBlock>
   	<FunctionNumber>7</FunctionNumber>
    <FunctionName>Сторнирование артикула</FunctionName>
    <TransmissionNo>{0}</TransmissionNo>
    <TransactionTimestamp>{1}</TransactionTimestamp>
	<POSNr>{2}</POSNr>
    <SequenceNo>{3}</SequenceNo>
	<ReceiptNo>{4}</ReceiptNo> 
	<ArticleID>{5}</ArticleID>
	<ArticleClassID>{6}</ArticleClassID>
	<Amount>{7}</Amount>
	<Quantity>{8}</Quantity>
	<FuelingPointNo>{9}</FuelingPointNo>
	<Text>{10}</Text>
</TransactionBlock>";

        /// <summary>
        /// Takes the function number and name as its first two arguments, so one template serves
        /// functions 8 to 11.
        /// </summary>
        public const string FunctionX = @"
<TransactionBlock>
   	<FunctionNumber>{0}</FunctionNumber>
    <FunctionName>{1}</FunctionName>
    <TransmissionNo>{2}</TransmissionNo>
    <TransactionTimestamp>{3}</TransactionTimestamp>
	<POSNr>{4}</POSNr>	
	<SpecialText>{5}</SpecialText>
</TransactionBlock>";

		/// <summary>
		/// Has no placeholders and is loaded directly as the cheque-start document, without a
		/// Format call.
		/// </summary>
		public const string Function20 = @"
<TransactionBlock>
   <FunctionNumber>20</FunctionNumber>
   <FunctionName>Начало чека</FunctionName>
 </TransactionBlock>";

	}
}
