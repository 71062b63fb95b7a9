/*
 * Business chat contracts; IBusinessNote redeclares Receiver and Sender as IBusinessUserInfo,
 * hiding INote's IUser versions, so implementers must supply both.
 */
namespace FriendGraph.Business
{
    public interface IBusinessChat : IChatBase<IBusinessUser>
    {
        IBusinessNote Note { get; }
    }
    public interface IDomainName
    {
        string DomainName { get; }
    }

    public interface IBusinessNote : INote, IIri
    {
        IBusinessUserInfo Receiver { get; }
        IBusinessUserInfo Sender { get; }
    }
}
