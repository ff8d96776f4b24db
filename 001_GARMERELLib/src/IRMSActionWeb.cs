namespace GARMEREL.Lib{

public interface IRMSActionWebServ:IRMSActionServ, IRMSAction
{
	string ServerName {get;set;}
}

//Usado quando desejamos passar o dataserver por master/detail
public interface IRMSActionWebView:IRMSAction
{
	string DataServerName {get;set;}
}
}
