#!/bin/bash
# Starts the site as the README does, posts to the PayU response page as PayU would,
# and checks the fund transfer request rows and the PG log.
cd "$(dirname "$0")/.."
trap 'bash site.sh stop > /dev/null 2>&1' EXIT
bash site.sh > /tmp/pg-site.out 2>&1 || { cat /tmp/pg-site.out; exit 1; }
run=$(date +%s)
passed=0
failed=0

sql() { mariadb -N PaymentGateway -e "$1"; }
logged() { cat src/App_Data/Logs/PG_*.log | grep -c "$1"; }
# post ORDER MODE STATUS SALT: PayU's response, its hash made with SALT
post() {
    local hash=$(printf '%s|%s|||||||||||a@b.c|Ann|FT|100.00|%s|KEY1' "$4" "$3" "$1" | sha512sum | cut -d' ' -f1)
    curl -s -o /dev/null http://127.0.0.1:8080/PaymentGateway/ResponsePayu.aspx -d "mihpayid=9&mode=$2&status=$3&key=KEY1&txnid=$1&amount=100.00&addedon=2026-12-10&productinfo=FT&firstname=Ann&email=a@b.c&bank_ref_no=B1&error_Message=ok&hash=$hash"
}
check() {
    if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: got '$2', expected '$3'"; fi
}

for order in NB$run UPI$run CC$run; do
    sql "INSERT INTO FundTransferRequest (sOrderId, sRequestQuery) VALUES ('$order', '0|1|2|3|4|5|6|7|8|9|10|11|12|13|ACC$run|SALT1')"
done

post NB$run NB success SALT1
check "verified NB success" "$(sql "SELECT sPaymentMode, sStatus, sResponseQuery, IsResponseProcess FROM FundTransferRequest WHERE sOrderId = 'NB$run'")" \
    "PAYU	success	NB$run|9|100.00|2026-12-10|success|ok|B1|ACC$run	1"

post UPI$run UPI success WRONGSALT
check "UPI with a wrong hash" "$(sql "SELECT sPaymentMode, sStatus, sResponseQuery FROM FundTransferRequest WHERE sOrderId = 'UPI$run'")" \
    "UPIPAYU	FAIL	UPI$run|9|100.00|2026-12-10|FAIL|Invalid Hash|B1|ACC$run"

post NB$run NB failure SALT1
check "same order again" "$(sql "SELECT sStatus FROM FundTransferRequest WHERE sOrderId = 'NB$run'") $(logged "Response processed for Order Id: NB$run")" "success 1"

post NO$run NB success SALT1
check "unknown order" "$(logged "Record not present for Order Id: NO$run") $(logged "Error response: .*txnid=NO$run")" "1 1"

post CC$run CC success SALT1
check "mode other than NB or UPI" "$(sql "SELECT IsResponseProcess FROM FundTransferRequest WHERE sOrderId = 'CC$run'") $(logged "Error response: .*txnid=CC$run")" "0 1"

echo "$passed passed, $failed failed"
[ $failed = 0 ]
